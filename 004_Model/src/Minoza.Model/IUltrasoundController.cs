using System;
using System.Collections.Generic;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.FiniteStateMachine;
using Minoza.BusinessCore.Playback;
using Minoza.Model.Alarm;
using Minoza.Model.Data;
using Minoza.Model.DigitalInput;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.File;
using Minoza.Model.Indication;
using Minoza.Model.Inspection;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Probe;
using Minoza.Model.Reading;
using Minoza.Model.Setup;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration;
using Minoza.Model.UltrasoundTechnology.MultiElement;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using Minoza.Model.Validation;
using Minoza.Model.Version;

namespace Minoza.Model
{
    /// <summary>
    /// The model as the application sees it: its groups, probes, specimen, inspection, display, files and setup.
    /// </summary>
    public interface IUltrasoundController
    {
        /// <summary>
        /// Gets the current selections (group, context, gate...).
        /// </summary>
        ICurrentSelections CurrentSelections { get; }

        /// <summary>
        /// Gets the acquisition controller.
        /// </summary>
        IAcquisitionController AcquisitionController { get; }

        /// <summary>
        /// Gets what tells of the data pipeline overflows.
        /// </summary>
        IOverflowStatusNotifier OverflowStatusNotifier { get; }

        /// <summary>
        /// Gets the calibration model.
        /// </summary>
        ICalibrationModel CalibrationModel { get; }

        /// <summary>
        /// Gets the storage controller.
        /// </summary>
        IStorageController StorageController { get; }

        /// <summary>
        /// Gets the specimen.
        /// </summary>
        ISpecimen Specimen { get; }

        /// <summary>
        /// Gets the indication table.
        /// </summary>
        IIndicationTable IndicationTable { get; }

        /// <summary>
        /// Gets the cursor positions.
        /// </summary>
        ICursorPositions CursorPositions { get; }

        /// <summary>
        /// Gets the inspection.
        /// </summary>
        IInspection Inspection { get; }

        /// <summary>
        /// Gets the display settings.
        /// </summary>
        IDisplaySettings DisplaySettings { get; }

        /// <summary>
        /// Gets the local settings.
        /// </summary>
        ILocalSettings LocalSettings { get; }

        /// <summary>
        /// Gets the software information.
        /// </summary>
        ISoftwareInformationSettings SoftwareInformationSettings { get; }

        /// <summary>
        /// Gets the hardware information of the instrument.
        /// </summary>
        IHardwareInformationSettings HardwareInformationSettings { get; }

        /// <summary>
        /// Gets the hardware information of the loaded data file.
        /// </summary>
        IValueProperty<IHardwareInformationSettings> DataHardwareInformationSettings { get; }

        /// <summary>
        /// Gets the notification lock provider.
        /// </summary>
        INotificationLockProvider NotificationLockProvider { get; }

        /// <summary>
        /// Gets the groups.
        /// </summary>
        IGroups Groups { get; }

        /// <summary>
        /// Gets the readings settings.
        /// </summary>
        IReadingsSettings ReadingsSettings { get; }

        /// <summary>
        /// Gets the probe databases.
        /// </summary>
        IProbeDataSources ProbeSources { get; }

        /// <summary>
        /// Gets the probe assembly selector.
        /// </summary>
        IChoiceProperty<IProbeAssembly> ProbeAssemblySelector { get; }

        /// <summary>
        /// Gets the conventional technology.
        /// </summary>
        IConventionalTechnology ConventionalTechnology { get; }

        /// <summary>
        /// Gets the phased array technology.
        /// </summary>
        IPhasedArrayTechnology PhasedArrayTechnology { get; }

        /// <summary>
        /// Gets the alarms.
        /// </summary>
        IChoiceProperty<IAlarm> Alarms { get; }

        /// <summary>
        /// Gets the digital inputs.
        /// </summary>
        IChoiceProperty<IDigitalInput> DigitalInputs { get; }

        /// <summary>
        /// Gets the model's events.
        /// </summary>
        IEvents Events { get; }

        /// <summary>
        /// Gets the debug menu's playback command.
        /// </summary>
        IDebugMenuPlaybackCommand DebugMenuPlaybackCommand { get; }

        /// <summary>
        /// Gets the state machine.
        /// </summary>
        IStateMachine StateMachine { get; }

        /// <summary>
        /// Gets the file controller.
        /// </summary>
        IFileController FileController { get; }

        /// <summary>
        /// Gets or sets the file access the model delegates its files to.
        /// </summary>
        IFileAccess DelegatedFileAccess { get; set; }

        /// <summary>
        /// Gets the setup comparer.
        /// </summary>
        ISetupComparer SetupComparer { get; }

        /// <summary>
        /// Gets or sets a value indicating whether acquisitions are written to a large data file (debug menu).
        /// </summary>
        bool DebugMenuLargeFileActivation { get; set; }

        /// <summary>
        /// Gets the palettes.
        /// </summary>
        IPalettes Palettes { get; }

        /// <summary>
        /// Gets the layout selectors.
        /// </summary>
        ILayoutSelectors LayoutSelectors { get; }

        /// <summary>
        /// Gets what the GPU display needs from the model.
        /// </summary>
        IModelGpu ModelGpu { get; }

        /// <summary>
        /// Gets the file traceability.
        /// </summary>
        IFileTraceability FileTraceability { get; }

        /// <summary>
        /// Gets the geographic location.
        /// </summary>
        IGeoLocation GeoLocation { get; }

        /// <summary>
        /// Sets the actions run by the digital input commands.
        /// </summary>
        void UpdateDigitalInputActions(Dictionary<DigitalInputCommand, Action> actions);

        /// <summary>
        /// Configures the TOFD groups.
        /// </summary>
        void ConfigureTofdGroups();

        /// <summary>
        /// Extracts the model's setup.
        /// </summary>
        ModelSetup ExtractSetup();

        /// <summary>
        /// Validates a setup against the model; returns what does not fit.
        /// </summary>
        HashSet<ValidationType> ValidateSetup(ModelSetup setup);

        /// <summary>
        /// Applies a setup to the model; returns the adjustments made.
        /// </summary>
        HashSet<AdjustmentType> ApplySetup(ModelSetup setup);

        /// <summary>
        /// Tells whether groups use the probe assembly.
        /// </summary>
        bool AreGroupAttachedToProbe(IProbeAssembly probeAssembly);

        /// <summary>
        /// Removes the groups that use the probe assembly.
        /// </summary>
        void RemoveAttachedGroups(IProbeAssembly probeAssembly);
    }
}
