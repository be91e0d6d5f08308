// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Data;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.FullMatrixCapture;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.PhasedArray;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Setup;
using Minoza.BusinessCore.Specimen;
using AdjustmentType = Minoza.Model.Validation.AdjustmentType;
using ITofdCalibrationReporter = Minoza.Model.ITofdCalibrationReporter;
using State = Minoza.Model.State;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The business core: the engine's objects the model adapts (data area, pipeline, encoding, mechanical, groups,
    /// specimen, technologies, calibration), its state and the events it raises.
    /// </summary>
    public interface IBusinessCore
    {
        /// <summary>Raised when the engine adjusted parameters it was given.</summary>
        event Action<IEnumerable<AdjustmentType>> ParameterAdjusted;

        /// <summary>Raised when the delays of total focusing method groups are invalid.</summary>
        event Action<IEnumerable<GroupInformation>> InvalidTfmDelays;

        /// <summary>Gets the state of the engine.</summary>
        State CurrentState { get; }

        /// <summary>Gets the data area.</summary>
        IDataAreaWithPlayback DataArea { get; }

        /// <summary>Gets the axis merging the scan axes of the data area.</summary>
        IReadOnlyDiscreteAxis MergedDataAreaAxis { get; }

        /// <summary>Gets where acquired data are stored.</summary>
        IChoiceValue<DataStorageType> DataStorageType { get; }

        /// <summary>Gets the acquisition settings.</summary>
        IAcquisitionSettings AcquisitionSettings { get; }

        /// <summary>Gets the data pipeline.</summary>
        IDataPipeline DataPipeline { get; }

        /// <summary>Gets the encoding.</summary>
        IEncoding Encoding { get; }

        /// <summary>Gets the mechanical settings.</summary>
        IMechanical Mechanical { get; }

        /// <summary>Gets the groups.</summary>
        IContextGroupList ContextGroups { get; }

        /// <summary>Gets the specimen; the model puts another one in it when the part changes kind.</summary>
        IObservableValue<ISpecimen> Specimen { get; }

        /// <summary>Gets the specimen factory.</summary>
        ISpecimenFactory SpecimenFactory { get; }

        /// <summary>Gets the conventional technology.</summary>
        IConventionalTechnology ConventionalTechnology { get; }

        /// <summary>Gets the phased array technology.</summary>
        IPhasedArrayTechnology PhasedArrayTechnology { get; }

        /// <summary>Gets the full matrix capture technology.</summary>
        IFullMatrixCaptureTechnology FullMatrixCaptureTechnology { get; }

        /// <summary>Gets the calibration service.</summary>
        ICalibrationService CalibrationService { get; }

        /// <summary>Gets the lateral wave processing of TOFD groups.</summary>
        ILateralWave LateralWave { get; }

        /// <summary>Gets the watcher of setup changes.</summary>
        ISetupChangedWatcher SetupChangedWatcher { get; }

        /// <summary>Extracts the setup of the engine.</summary>
        BusinessSetup ExtractSetup();

        /// <summary>Creates the TOFD calibrations of a group, reporting to <paramref name="reporter"/>.</summary>
        ITofdCalibrator CreateTofdCalibrations(IPhasedArrayConventionalContextGroup group, ITofdCalibrationReporter reporter);
    }
}
