// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.FullMatrixCapture;
using Minoza.BusinessCore.Specimen;
using TfmInspectionTechnique = Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// A total focusing method group: its columns, computation zone, wave sets and acquisition settings.
    /// </summary>
    public interface ITotalFocusingMethodContextGroup : IContextGroup
    {
        /// <summary>Gets the contexts (columns) of the group.</summary>
        ITotalFocusingMethodContextCollection ContextCollection { get; }

        /// <summary>Gets the computation zone.</summary>
        ITotalFocusingMethodComputationZone ComputationZone { get; }

        /// <summary>Gets the zone of influence.</summary>
        ITotalFocusingMethodZoneOfInfluence ZoneOfInfluence { get; }

        /// <summary>Gets the acquisition settings of the full matrix capture.</summary>
        IObservableValue<IFullMatrixCaptureSettings> FullMatrixCaptureSettings { get; }

        /// <summary>Gets the inspection technique.</summary>
        TfmInspectionTechnique InspectionTechnique { get; }

        /// <summary>Gets the wave types in transmission.</summary>
        IReadOnlyList<WaveType> WaveTypesInTransmission { get; }

        /// <summary>Gets the wave types in reception.</summary>
        IReadOnlyList<WaveType> WaveTypesInReception { get; }

        /// <summary>Gets the velocities by wave type.</summary>
        IObservableReadOnlyDictionary<WaveType, IVelocity> Velocities { get; }

        /// <summary>Gets the elements that pulse.</summary>
        IObservableList<uint> Pulsers { get; }

        /// <summary>Gets the elements that receive.</summary>
        IObservableList<uint> Receivers { get; }

        /// <summary>Gets how the pulse width is set.</summary>
        IChoiceValue<PulseWidthType> PulseWidthType { get; }

        /// <summary>Gets the amplitude fidelity.</summary>
        IBoundedValue<double> AmplitudeFidelity { get; }

        /// <summary>Gets the number of points per longitudinal wavelength.</summary>
        IBoundedValue<double> NumberOfPointsPerLongitudinalWavelength { get; }

        /// <summary>Gets the number of points per transverse wavelength.</summary>
        IBoundedValue<double> NumberOfPointsPerTransverseWavelength { get; }

        /// <summary>Gets the scatterer angle.</summary>
        IBoundedValue<double> ScattererAngle { get; }

        /// <summary>Gets whether the scatterer is directional.</summary>
        IObservableValue<bool> IsScattererDirectional { get; }

        /// <summary>Gets or sets whether the TCG aims the columns.</summary>
        bool TcgAimEnabled { get; set; }

        /// <summary>Sets the inspection technique.</summary>
        void SetInspectionTechnique(TfmInspectionTechnique inspectionTechnique);

        /// <summary>Sets the wave types in transmission and in reception.</summary>
        void SetWaveTypes(IReadOnlyList<WaveType> transmissionWaveTypes, IReadOnlyList<WaveType> receptionWaveTypes);
    }
}
