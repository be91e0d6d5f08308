/*
 * Builds the model layer over a business core and exposes it through interface properties. The
 * constructor creates specimen, inspection, technologies, groups, layouts, cursors, readings,
 * file, setup and calibration objects in a fixed order. Several of these objects are handed
 * delegates back into this class, such as GetCurrentLayout, ActivateModelSetupChanged and
 * ConfigureGlobalPipelineThings, so they can reach the current group, layout and setup-change
 * state later. A state machine must be supplied afterwards through InitializeStateMachine, whose
 * StateTransiter calls the Pre/Post transition methods here. Those methods swap business event
 * subscriptions, back up specimen, sizing and rate values, and restore or reapply them. A shared
 * flag decides when edits mark the setup as changed, and Dispose unhooks handlers and releases the
 * owned objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore;
using Minoza.BusinessCore.FiniteStateMachine;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.BusinessCore.Playback;
using Minoza.BusinessCore.Setup;
using Minoza.DataComponent;
using Minoza.Model.Alarm;
using Minoza.Model.Data;
using Minoza.Model.DigitalInput;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.File;
using Minoza.Model.Indication;
using Minoza.Model.Inspection;
using Minoza.Model.Inspection.Encoder.Preset;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Playback;
using Minoza.Model.Position;
using Minoza.Model.Position.Boundary;
using Minoza.Model.Probe;
using Minoza.Model.Reading;
using Minoza.Model.Setup;
using Minoza.Model.Specimen;
using Minoza.Model.StateMachine;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Property;
using Minoza.Model.Tool.Timer;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration;
using Minoza.Model.UltrasoundTechnology.MultiElement;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using Minoza.Model.UltrasoundTechnology.Sizing;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Minoza.Model.Validation;
using Minoza.Model.Version;
using GroupInformation = Minoza.BusinessCore.GroupInformation;
using Group = Minoza.Model.UltrasoundTechnology.Group;
using InspectionTechnique = Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique;

namespace Minoza.Model
{
    /// <summary>
    /// Responsible for:
    /// 1. Storing a verified and available appliance parameters
    /// 2. Synchronization between appliance parameters
    /// 3. Managing ModelSetup behaviour
    /// </summary>
    public sealed class UltrasoundController : IInternalUltrasoundController, IUltrasoundController, IGroupRemover, IDisposable
    {
        /// <summary>
        /// Gates ActivateModelSetupChanged. It stays false through most of the constructor and is
        /// set true near its end. GetStopNotifySetupChangedScopeWrapper turns it off while
        /// ApplySetup runs, so applying a setup does not flag the setup as modified.
        /// </summary>
        private bool _notifyModelASetupHasChangedIsActivated;
        private readonly IBusinessCore _businessCore;
        private readonly GroupCollection _groupCollection;
        private readonly AcquisitionController _acquisitionController;
        /// <summary>
        /// Assigned only by InitializeStateMachine, which throws if called a second time; null
        /// before that, which GetChangeGroupScopeWrapper checks for.
        /// </summary>
        private IInternalStateMachine _stateMachine;
        private readonly FileController _fileController;
        private readonly Inspection.Inspection _inspection;
        /// <summary>
        /// Created on each entry into setup or calibration and disposed by the matching
        /// PostSetupToAcquisition or PostCalibrationToAcquisition, keeping the current group and
        /// the probe assembly selector linked only while those states are active.
        /// </summary>
        private GroupProbeAssemblySynchronizer _groupProbeAssemblySynchronizer;
        private readonly IBusinessStateMachine _businessStateMachine;
        /// <summary>
        /// Amplitude settings of the group whose TotalGain currently carries OnGainPropertyChanged;
        /// kept so the handler can be removed from the old group when the selection moves.
        /// </summary>
        private IAmplitudeSettings _amplitudeSettings;
        /// <summary>
        /// Built in InitializeStateMachine with this class's transition callbacks; CalibrationModel
        /// and Dispose read it, so it is null until the state machine has been supplied.
        /// </summary>
        private StateTransiter _stateTransiter;
        /// <summary>
        /// Backing list of the probe assembly selector, refilled from the three connector
        /// collections whenever any of them changes.
        /// </summary>
        private readonly LocalObservableList<IProbeAssembly> _probeAssemblySelectorProbes;
        private readonly NullCoercedChoicePropertyDecorator<IProbeAssembly> _probeAssemblySelector;
        private readonly AlarmSelection _alarmSelection;
        private readonly BusinessPipelineConfigurator _businessPipelineConfigurator;
        private readonly ReadingsSettings _readingsSettings;
        /// <summary>
        /// Context selector of the current group whose Contexts.PropertyChanged is hooked to
        /// OnCurrentContextChange; null when the current group has no contexts.
        /// </summary>
        private IContextSelector _currentContextSelector;
        private readonly PlaybackCommandManager _playbackCommandManager;
        private readonly IZoomAndPanLinkerCollection _zoomAndPanLinkerCollection;
        private readonly GroupsZoomPanLinkerCollectionSynchronizer _groupsZoomLinkerSynchronizer;
        private readonly ZoomAvailabilityUpdater _zoomAvailabilityUpdater;
        private readonly CalibrationModel _calibrationModel;
        private readonly LayoutSelectors _layoutSelectors;
        private readonly LayoutSelector _layoutSelector;
        private readonly PositionCollection _positionCollection;
        private readonly PatchAxisContainer _patchAxisContainer;
        private readonly Specimen.Specimen _specimen;
        private ReadingUpdater _readingUpdater;
        private readonly CurrentSelections _currentSelections;
        private readonly ModelEvents _events;
        /// <summary>
        /// Hardware information describing the loaded data file. It starts equal to the live
        /// hardware settings and is the source for ExtractHardwareInformationSetup.
        /// </summary>
        private HardwareInformationSettings _internalDataHardwareInformationSettings;
        private readonly ValueProperty<IHardwareInformationSettings> _dataHardwareInformationSettings;
        /// <summary>
        /// Part type saved on entering setup; compared on leaving setup to decide whether the scan
        /// end must be recomputed.
        /// </summary>
        private PartType _initialPartType;
        private ScanOrientation? _initialScanOrientation;
        /// <summary>
        /// Sizing type per group ID, saved on entering calibration and compared on leaving it to
        /// detect groups switched to DGS.
        /// </summary>
        private Dictionary<uint, SizingType> _initialGroupSizingTypes;
        private readonly ApplicationSequencesHelper _applicationSequencesHelper;

        internal IModelAxis ScanModelAxis
        {
            get { return _patchAxisContainer.Scan; }
        }

        public ICurrentSelections CurrentSelections { get { return _currentSelections; } }

        public IAcquisitionController AcquisitionController { get { return _acquisitionController; } }

        /// <summary>
        /// Same acquisition controller object as AcquisitionController, exposed through its
        /// overflow notifier interface.
        /// </summary>
        public IOverflowStatusNotifier OverflowStatusNotifier { get { return _acquisitionController; } }

        /// <summary>
        /// Reads through _stateTransiter, so this property needs InitializeStateMachine to have run
        /// first.
        /// </summary>
        public ICalibrationModel CalibrationModel { get { return _stateTransiter.CalibrationModel; } }

        public IStorageController StorageController { get; }

        public ISpecimen Specimen
        {
            get { return _specimen; }
        }

        internal IndicationTable IndicationTable { get; }
        IIndicationTable IUltrasoundController.IndicationTable { get { return IndicationTable; } }

        public SetupController SetupController { get; }

        internal CursorPositions CursorPositions { get; }
        Data.ICursorPositions IUltrasoundController.CursorPositions { get { return CursorPositions; } }

        public IInspection Inspection
        {
            get { return _inspection; }
        }

        public DisplaySettings DisplaySettings { get; }
        IDisplaySettings IUltrasoundController.DisplaySettings { get { return DisplaySettings; } }

        public ILocalSettings LocalSettings { get; }

        internal SoftwareInformationSettings SoftwareInformationSettings { get; }
        ISoftwareInformationSettings IUltrasoundController.SoftwareInformationSettings { get { return SoftwareInformationSettings; } }

        internal HardwareInformationSettings HardwareInformationSettings { get; }
        IHardwareInformationSettings IUltrasoundController.HardwareInformationSettings { get { return HardwareInformationSettings; } }

        public IValueProperty<IHardwareInformationSettings> DataHardwareInformationSettings { get { return _dataHardwareInformationSettings; } }

        public IInternalFileController InternalFileController { get { return _fileController; } }

        public INotificationLockProvider NotificationLockProvider
        {
            // Returns the process-wide singleton, not a per-controller instance, so every
            // controller shares the same notification locks.
            get { return BaseUtil.Net.Utilities.NotificationLockProvider.Instance; }
        }

        public UltrasoundTechnology.IGroups Groups
        {
            get { return InternalGroups; }
        }

        public IReadingsSettings ReadingsSettings
        {
            get { return _readingsSettings; }
        }

        IProbeDataSources IUltrasoundController.ProbeSources
        {
            get { return ProbeSources; }
        }

        public IChoiceProperty<IProbeAssembly> ProbeAssemblySelector { get { return _probeAssemblySelector; } }

        internal ProbeDataSources ProbeSources { get; }

        public UltrasoundTechnology.SingleElement.IConventionalTechnology ConventionalTechnology
        {
            get { return InternalConventionalTechnology; }
        }

        public UltrasoundTechnology.MultiElement.IPhasedArrayTechnology PhasedArrayTechnology
        {
            get { return InternalPhasedArrayTechnology; }
        }

        public IChoiceProperty<IAlarm> Alarms
        {
            get { return _alarmSelection.Alarms; }
        }

        public IChoiceProperty<IDigitalInput> DigitalInputs
        {
            get { return DigitalInputSelection.DigitalInputs; }
        }

        public IEvents Events
        {
            get { return _events; }
        }

        public IInternalSpecimen InternalSpecimen { get { return _specimen; } }

        public IInternalInspection InternalInspection { get { return _inspection; } }

        internal UltrasoundTechnology.MultiElement.PhasedArrayTechnology InternalPhasedArrayTechnology { get; }
        internal UltrasoundTechnology.SingleElement.ConventionalTechnology InternalConventionalTechnology { get; }
        internal Groups InternalGroups { get; }
        internal DigitalInputSelection DigitalInputSelection { get; }
        internal Palettes InternalPalettes { get; }
        internal FileTraceability InternalFileTraceability { get; }
        internal GeoLocation InternalGeoLocation { get; }
        public IDebugMenuPlaybackCommand DebugMenuPlaybackCommand { get { return _playbackCommandManager; } }

        public IStateMachine StateMachine
        {
            get { return _stateMachine; }
        }

        public IFileController FileController
        {
            get { return _fileController; }
        }

        public IFileAccess DelegatedFileAccess
        {
            get { return _fileController.DelegatedFileAccess; }
            // Rejects null, passes the value to the file controller with this property's name,
            // then allows playback only when the new file access can seek.
            set
            {
                value.ThrowIfNull();

                _fileController.SetDelegatedFileAccess(value, "DelegatedFileAccess");
                _playbackCommandManager.CanPlayBack = value.CanSeek;
            }
        }

        public ISetupComparer SetupComparer
        {
            get { return SetupController; }
        }

        /// <summary>
        /// Reads and writes a static debug option, so the setting applies to every controller, not
        /// just this one.
        /// </summary>
        public bool DebugMenuLargeFileActivation
        {
            get
            {
                return DebugOptions.UseLargeX3File;
            }
            set
            {
                DebugOptions.UseLargeX3File = value;
            }
        }

        public IPalettes Palettes
        {
            get { return InternalPalettes; }
        }

        public IInternalAlarmSelection AlarmSelection
        {
            get { return _alarmSelection; }
        }

        public IContextGroupList ContextGroupList
        {
            get { return _businessCore.ContextGroups; }
        }

        public EmptyCyclePublisher EmptyCyclePublisher { get; }
        public ILayoutSelectors LayoutSelectors { get { return _layoutSelectors; } }
        public IModelGpu ModelGpu { get; }

        /// <summary>
        /// Assigned from outside; Dispose disposes it when it has been set.
        /// </summary>
        public IGpuDestination GpuDestination
        {
            get;
            set;
        }

        public EncoderPresets EncoderPresets { get; }

        public IFileTraceability FileTraceability { get { return InternalFileTraceability; } }

        public IGeoLocation GeoLocation { get { return InternalGeoLocation; } }

        public UltrasoundController(HardwareInformationSettings hardwareInformation, IModelStorageLocations storageLocations, ProbeDataSources probeDataSources, IBusinessStateMachine businessStateMachine,
            IReadingSource readingSource, IApplicationDisplaySettings applicationDisplaySettings, ModelSetup modelSetup, ILocalSettings localSettings, 
            string setupFilePath, bool isDefaultSetup, bool isTemporarySetup, string defaultFileName, bool isExecutingTests)
        {
            _applicationSequencesHelper = new ApplicationSequencesHelper();
            // Notifications stay off while the constructor wires objects together, so building the
            // model does not mark the setup as changed.
            _notifyModelASetupHasChangedIsActivated = false;
            _businessCore = businessStateMachine.BusinessCore;
            _businessStateMachine = businessStateMachine;
            ProbeSources = probeDataSources;
            SoftwareInformationSettings = new SoftwareInformationSettings();
            
            HardwareInformationSettings = hardwareInformation;

            LocalSettings = localSettings;
            InternalFileTraceability = new FileTraceability(localSettings);
            InternalGeoLocation = new GeoLocation(localSettings);
            // Until a data file supplies its own hardware information, the data-file view equals
            // the live hardware settings.
            _internalDataHardwareInformationSettings = HardwareInformationSettings;
            // Read-only for consumers; the value is still replaced internally through
            // ObservableValue by UpdateDataFileHardwareInformation and
            // ResetDataFileHardwareInformation.
            _dataHardwareInformationSettings = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<IHardwareInformationSettings>()
                                                                  .SetValue(HardwareInformationSettings)
                                                                  .SetReadOnly(true).BuildResult();
            
            // The static accessor must exist before the next line, which reads its
            // calibration-state flag; Dispose tears it down again.
            StateMachineAccessor.Create(businessStateMachine);
            ProbeSources.SetStateReadOnly(StateMachineAccessor.Instance.IsInCalibrationState);
            var propertyChangedLock = BaseUtil.Net.Utilities.NotificationLockProvider.Instance.PropertyChangedLock;

            EmptyCyclePublisher = new EmptyCyclePublisher();
            StorageController = new StorageController(storageLocations);
            _specimen = new Specimen.Specimen(modelSetup.Specimen, _businessCore.SpecimenFactory, _businessCore.Specimen, propertyChangedLock);
            // When the specimen configuration changes and no group exists yet, a multi-element
            // probe assembly is added.
            _specimen.ConfigurationChanged += OnSpecimenConfigurationChanged;

            _inspection = new Inspection.Inspection(_businessCore.DataArea, _businessCore, _businessCore.DataPipeline, _businessCore.Encoding);

            _groupCollection = new GroupCollection();
            // This selector is shared by the patch axis container, groups and position accessor
            // builder. It receives GetChangeGroupScopeWrapper so that changing the current group
            // can replay playback data afterwards.
            var low = new GroupSelector(_groupCollection, GetChangeGroupScopeWrapper, propertyChangedLock);
            // The lambda reads the business state at each evaluation, so the rules follow later
            // state changes instead of the state at construction.
            var zoomAvailabilityRules = new StateAwareZoomAvailabilityRules(() => businessStateMachine.CurrentState);
            _patchAxisContainer = new PatchAxisContainer(_groupCollection, low, zoomAvailabilityRules);
            var zoomProvider = new ZoomPanProvider(_groupCollection, _patchAxisContainer, _inspection.Type);
            var dispatcherTimerFactory = new DispatcherTimerFactory();
            // GetCurrentLayout is passed as a delegate and evaluated later, once the state machine
            // and display settings exist.
            _playbackCommandManager = new PlaybackCommandManager(_businessCore.DataArea, GetCurrentLayout, EmptyCyclePublisher, new PlaybackFilters(), dispatcherTimerFactory, _applicationSequencesHelper);
            _events = new ModelEvents(_playbackCommandManager);
            
            InternalConventionalTechnology = new UltrasoundTechnology.SingleElement.ConventionalTechnology(ProbeSources, _businessCore.ConventionalTechnology, _businessCore.ContextGroups, _businessCore.Mechanical, this, _specimen, modelSetup.ConventionalTechnologySetup, _playbackCommandManager);
            InternalPhasedArrayTechnology = new UltrasoundTechnology.MultiElement.PhasedArrayTechnology(ProbeSources, _businessCore.PhasedArrayTechnology, _businessCore.ContextGroups, _businessCore.Mechanical, this, _specimen, modelSetup.PhasedArrayTechnologySetup, LocalSettings, _playbackCommandManager);

            _businessPipelineConfigurator = new BusinessPipelineConfigurator(_businessCore);
            // Encoder data arriving from business cycles is routed to the inspection's encoder
            // data handler.
            _businessPipelineConfigurator.RegisterEncoderDataHandler(new BusinessCycleDataHandler(_inspection.EncoderDataHandler));
            var zoomCommand = new ZoomCommand(zoomProvider);
            InternalGroups = new Groups(modelSetup.GeneralDisplay.PercentageMode, _businessCore.ContextGroups, modelSetup.GroupSetups, _groupCollection, low, 
                InternalConventionalTechnology, InternalPhasedArrayTechnology, _businessCore.FullMatrixCaptureTechnology, _businessCore.Specimen, _businessPipelineConfigurator, _businessCore.CalibrationService,
                _playbackCommandManager, ActivateModelSetupChanged, ShowCursorsAndLabels, zoomAvailabilityRules, _inspection, readingSource.Readings);
            // Inspection and groups need each other, so the groups are attached to the inspection
            // only after both exist.
            _inspection.SetGroups(InternalGroups);
            _currentSelections = new CurrentSelections();
            // The lambda defers reading _acquisitionController, which is only assigned a few lines
            // below, until a pause scope is actually requested.
            var percentageMode = new PercentageMode(modelSetup.GeneralDisplay.PercentageMode, InternalGroups, () => _acquisitionController.GetPauseResumeScopeWrapper(), zoomCommand, _businessCore.DataPipeline);

            var layoutConfigFactory = new UltrasoundControllerBoundScanConfigurationFactory(this, _patchAxisContainer);
            // Builds one default layout from disposition database entry A; it seeds the
            // LayoutSelector created next as its only initial layout.
            var defaultLayout = LayoutSelector.CreateLayoutFromDisposition(LayoutDispositionDatabase.CreateA(false), layoutConfigFactory,
                    _patchAxisContainer, _businessPipelineConfigurator, ConfigureGlobalPipelineThings, _playbackCommandManager, zoomCommand, () => false);
            _layoutSelector = new LayoutSelector(new List<IInternalLayout> { defaultLayout }, layoutConfigFactory, _patchAxisContainer,
                _businessPipelineConfigurator, InternalGroups, _playbackCommandManager, zoomCommand, () => false, ConfigureGlobalPipelineThings);
            
            DisplaySettings = new DisplaySettings(propertyChangedLock, _businessCore, percentageMode, InternalGroups, applicationDisplaySettings, modelSetup, setupFilePath, isDefaultSetup, _layoutSelector, isTemporarySetup, defaultFileName, _specimen);
            _acquisitionController = new AcquisitionController(businessStateMachine, InternalGroups, _businessPipelineConfigurator, EmptyCyclePublisher);
            // Groups receive the acquisition controller as their C-scan data accessor once both
            // objects exist.
            InternalGroups.SetCScanDataAccessor(_acquisitionController);
            _alarmSelection = new AlarmSelection(_groupCollection, modelSetup.Alarms, ActivateModelSetupChanged);
            DigitalInputSelection = new DigitalInputSelection(_businessCore.Mechanical, modelSetup.DigitalInputs, CreateDefaultDigitalInputActions());
            var positionAxisBuilder = new AxisBoundaryAndResolutionFactory(_businessStateMachine, _businessCore.MergedDataAreaAxis, InternalGroups.InternalFormationNotifier);
            _positionCollection = new PositionCollection(_groupCollection);
            var axisAccessorBuilder = new PositionAccessorBuilder(_positionCollection, low, InternalSpecimen);
            var cursorMovingMode = SetupEnumsConverter.Convert(modelSetup.Cursors.MovingMode);
            CursorPositions = new CursorPositions(_businessCore.DataArea, axisAccessorBuilder, InternalGroups, positionAxisBuilder, cursorMovingMode);
            // The cursor setup is applied before the accessors below are read, so playback starts
            // from the setup's cursor positions.
            CursorPositions.ApplySetup(modelSetup.Cursors);
            var dataSetCursorAccessor = CursorPositions.GetDataAccessorForCurrentGroup(AxisType.Depth);
            // Playback data cursors follow the inspection's scan and index positions and the depth
            // cursor of the current group.
            _playbackCommandManager.InitializeDataCursors(_inspection.ScanPosition, _inspection.IndexPosition, dataSetCursorAccessor.Position);
            var scanMeasurementCursorPair = CursorPositions.GetAccessorPairForCurrentGroup(AxisType.Scan);
            var indexMeasurementCursorPair = CursorPositions.GetAccessorPairForCurrentGroup(AxisType.Index);
            _playbackCommandManager.InitializeScanIndexPositionAccessor(scanMeasurementCursorPair, indexMeasurementCursorPair);

            InternalPalettes = new Palettes(modelSetup.GeneralDisplay.PalettesSetup, ActivateModelSetupChanged);

            _readingsSettings = new ReadingsSettings(readingSource, _acquisitionController, InternalGroups, InternalSpecimen,
                modelSetup, DisplaySettings.PercentageMode, _businessPipelineConfigurator, DisplaySettings.EchoQuantity, axisAccessorBuilder, CursorPositions, _playbackCommandManager, 
                isExecutingTests);

            // First subscription to group selection changes; PreSetupToAcquisition removes and
            // re-adds it, keeping exactly one handler.
            Groups.CurrentSelection.PropertyChanged += OnGroupPropertiesChanged;
            // Hooks the gain handler to the current group's TotalGain; this relies on a current
            // group selection already being set.
            UpdateAmplitudeSettingsProperties();
            _businessCore.ParameterAdjusted += OnBusinessParameterAdjusted;
            _businessCore.InvalidTfmDelays += OnBusinessInvalidTfmDelays;
            _businessCore.DataPipeline.TrackedContextChanged += OnTrackedContextChanged;
            Units.Instance.DistanceUnitType.ChoiceValue.ValueChanged += OnDistanceUnitChanged;

            var probeFileServices = new ProbeFileServices(ProbeSources);
            // The file controller receives UpdateDataFileHardwareInformation as a callback, so
            // loading a data file can replace the data-file hardware information.
            _fileController = new FileController(DisplaySettings, UpdateDataFileHardwareInformation, HardwareInformationSettings, Groups, probeFileServices, _applicationSequencesHelper);
            //Apply the File name
            _fileController.SaveNameGenerator.Prefix.Value = modelSetup.SaveFileName;
            //Apply the Encoder Presets
            EncoderPresets = new EncoderPresets();
            EncoderPresets.ApplySetup(modelSetup.EncoderPresetSetup);
            //Set the setup controller
            SetupController = new SetupController(this, localSettings, GetBusinessSetup);

            
            // Any change in the conventional, single-element or multi-element assembly collections
            // rebuilds the probe assembly selector list.
            InternalConventionalTechnology.Connector.ProbeAssemblies.CollectionChanged += OnProbeAssembliesCollectionChanged;
            InternalPhasedArrayTechnology.SingleElementConnector.ProbeAssemblies.CollectionChanged += OnProbeAssembliesCollectionChanged;
            InternalPhasedArrayTechnology.MultiElementConnector.ProbeAssemblies.CollectionChanged += OnProbeAssembliesCollectionChanged;

            // Passing the fields as out arguments lets the method assign them directly; it runs
            // after the connector subscriptions so the initial list reflects current assemblies.
            InitializeProbeAssemblySelector(out _probeAssemblySelector, out _probeAssemblySelectorProbes);

            _layoutSelectors = new LayoutSelectors(layoutConfigFactory, _businessPipelineConfigurator, InternalGroups, 
                zoomCommand, InternalSpecimen, ProbeAssemblySelector, InternalPalettes, _patchAxisContainer, DisplaySettings.ShowCursor, DisplaySettings);
            // The indication factory captures the readings active at this point of construction.
            var indicationFactory = new IndicationFactory(InternalGroups, _readingsSettings.GetActiveReadings(), readingSource);
            IndicationTable = new IndicationTable(indicationFactory);
            // Hooks the current group's context selector before notifications are enabled on the
            // next line.
            SubscribeContextSelector();
            // From here on, edits reported through ActivateModelSetupChanged can mark the setup as
            // changed.
            _notifyModelASetupHasChangedIsActivated = true;
            _zoomAndPanLinkerCollection = ZoomAndPanLinkerCollectionFactory.Create();
            // The zoom provider gets its linkers only here, after the linker collection exists; it
            // was constructed earlier without them.
            zoomProvider.SetLinkers(_zoomAndPanLinkerCollection);
            // Keeps the zoom and pan linker collection in step with additions and removals in the
            // group collection.
            _groupsZoomLinkerSynchronizer = new GroupsZoomPanLinkerCollectionSynchronizer(_groupCollection, _zoomAndPanLinkerCollection);
            _zoomAvailabilityUpdater = new ZoomAvailabilityUpdater(_groupCollection, zoomCommand, zoomAvailabilityRules);
            // The calibration model is later handed to StateTransiter in InitializeStateMachine;
            // the test flag is copied onto it.
            _calibrationModel = new CalibrationModel(InternalGroups, _readingsSettings.ReadingsSource, DisplaySettings, AlarmSelection,
                Palettes, EmptyCyclePublisher, _businessStateMachine.BusinessCore.Encoding, _patchAxisContainer, CursorPositions,
                _positionCollection, _businessCore, EncoderPresets, _playbackCommandManager, _inspection) { IsExecutingTests = isExecutingTests };

            // Playback starts attached to whichever group is current once construction ends.
            _playbackCommandManager.SetCurrentGroup(InternalGroups.GetCurrentGroup());
            ModelGpu = new ModelGpu(DisplaySettings.PercentageMode, _businessCore.DataArea);
        }

        private BusinessSetup GetBusinessSetup()
        {
            // Passed to SetupController as a delegate so the business setup is extracted at the
            // moment it is requested.
            return _businessCore.ExtractSetup();
        }

        public void UpdateDigitalInputActions(Dictionary<DigitalInputCommand, Action> actions)
        {
            // Replaces the no-op actions installed by CreateDefaultDigitalInputActions with the
            // caller's actions.
            DigitalInputSelection.UpdateDigitalInputActions(actions);
        }

        private Dictionary<DigitalInputCommand, Action> CreateDefaultDigitalInputActions()
        {
            // Each of the four commands maps to an empty action, so DigitalInputSelection has an
            // entry for every command until real actions arrive.
            var digitalInputActions = new Dictionary<DigitalInputCommand, Action>
            {
                { DigitalInputCommand.Freeze, () => { } },
                { DigitalInputCommand.RangeRight, () => { } },
                { DigitalInputCommand.RangeLeft, () => { } },
                { DigitalInputCommand.SynchroBeamform, () => { } }
            };
            return digitalInputActions;
        }

        private void OnSpecimenConfigurationChanged(object sender, EventArgs e)
        {
            // Only acts when the group list is empty; with at least one group a specimen change
            // adds nothing.
            if (!Groups.Any())
            {
                PhasedArrayTechnology.MultiElementConnector.AddProbeAssembly();
            }
        }

        public void InitializeStateMachine(IInternalStateMachine stateMachine)
        {
            // Precondition: a non-null state machine, supplied exactly once; a second call throws
            // InvalidOperationException.
            if(stateMachine == null)
            {
                throw new ArgumentNullException("stateMachine");
            }

            if(_stateMachine != null)
            {
                throw new InvalidOperationException("Do not call initialize state machine more than once.");
            }

            _stateMachine = stateMachine;

            // The five callbacks let the transiter run this class's backup, subscription and
            // restore logic around setup and calibration transitions.
            _stateTransiter = new StateTransiter(_stateMachine.CurrentState, _businessStateMachine, this, _inspection, 
                InternalGroups, PreAcquisitionToSetup, PreSetupToAcquisition, PreAcquisitionToCalibration,
                PostCalibrationToAcquisition, PostSetupToAcquisition, _playbackCommandManager, _zoomAvailabilityUpdater,
                _calibrationModel, _businessPipelineConfigurator);

            _stateMachine.InitializeTransitions(_stateTransiter);

            // Inspection is switched only for the Analysis and Acquisition states; any other
            // current state leaves it unchanged.
            if (stateMachine.CurrentState == State.Analysis)
            {
                _inspection.SetToAnalysisState();
            }
            else if (stateMachine.CurrentState == State.Acquisition)
            {
                _inspection.SetToAcquisitionState();
            }

            InternalGroups.SetStateMachine(stateMachine);

            // The layout selector is refreshed in every state except Analysis.
            if(_stateMachine.CurrentState != State.Analysis)
            {
                DisplaySettings.LayoutSettings.UpdateLayoutSelector();
            }

            _readingUpdater = new ReadingUpdater(_stateMachine, _specimen, _playbackCommandManager);
            // Subscribed last, after transitions and groups are configured, so handlers see a
            // fully initialized model.
            _stateMachine.StateChanged += OnStateChanged;
            _stateMachine.StateChanging += OnStateChanging;
            _acquisitionController.InitializeStateMachine(stateMachine);
            _playbackCommandManager.Initialize(_stateMachine, _businessPipelineConfigurator, _inspection);
        }

        private void OnStateChanged()
        {
            // After a state change the patch axes are updated before the groups react to the new
            // state.
            _patchAxisContainer.Update();
            InternalGroups.OnStateChanged();
        }

        private void OnStateChanging(State newState)
        {
            // Lets display settings prepare for the new state before the transition completes.
            DisplaySettings.OnStateChanging(newState);
        }

        private IDisposable GetChangeGroupScopeWrapper()
        {
            // Returns a no-op disposable before the state machine is set or while in calibration,
            // so group changes there do not trigger playback.
            if (_stateMachine == null
                || _stateMachine.CurrentState == State.Calibration)
            {
                return NullDisposable.Instance;
            }

            // Nothing happens on enter; on exit, after the group change finishes, the layout
            // settings replay playback data for the new group.
            return new ScopeWrapper(enterLogic: () => { }, exitLogic: () =>
            {
                DisplaySettings.LayoutSettings.PlaybackDataAfterCurrentGroupChange(_playbackCommandManager);
            });
        }

        private void ConfigureGlobalPipelineThings()
        {
            // Readings are pointed at the current group and configured even when the lookup below
            // fails.
            _readingsSettings.SetCurrentGroup(InternalGroups.GetCurrentGroup());
            _readingsSettings.ConfigureReadings();
            Group group;
            // If the selected group's ID is not in the group collection, the playback and zone
            // updaters keep their previous group.
            if (!_groupCollection.TryGetById(Groups.CurrentSelection.Value.ID, out group))
            {
                return;
            }

            // A fresh accessor builder is created on each call from the groups' own selector
            // rather than reusing the one built in the constructor.
            var axisAccessorBuilder = new PositionAccessorBuilder(_positionCollection, InternalGroups.GroupSelector, InternalSpecimen);
            _playbackCommandManager.SetCurrentGroup(group);
            _readingsSettings.TfmZoneCursorUpdater.SetCurrentGroup(group, axisAccessorBuilder);
            _readingsSettings.ScanIndexZoneUpdater.SetCurrentGroup(group, axisAccessorBuilder);
        }

        private void PreSetupToAcquisition()
        {
            // Removing the handler before UpdateCurrentGroup avoids a reentrant call while the
            // selection is corrected, and re-adding it afterwards leaves exactly one subscription.
            InternalGroups.CurrentSelection.PropertyChanged -= OnGroupPropertiesChanged;
            UpdateCurrentGroup(); //Corrects group selection
            DisplaySettings.AttachToBusiness();

            // Re-adds the business handlers that PreAcquisitionToSetup removed, keeping one
            // subscription each.
            _businessCore.ParameterAdjusted += OnBusinessParameterAdjusted;
            _businessCore.InvalidTfmDelays += OnBusinessInvalidTfmDelays;

            InternalGroups.CurrentSelection.PropertyChanged += OnGroupPropertiesChanged;

            // Layouts activate on selection again after leaving setup; PreAcquisitionToSetup
            // turned this off.
            DisplaySettings.LayoutSettings.Layout.ActivateOnSelection = true;
        }

        private void PreAcquisitionToSetup()
        {
            //Group State should not change when entering setup, otherwise we cannot sync probe assembly depending on group state.

            DisplaySettings.DetachFromBusiness();

            // While in setup, business parameter adjustments and invalid TFM delays are not
            // forwarded as model events.
            _businessCore.ParameterAdjusted -= OnBusinessParameterAdjusted;
            _businessCore.InvalidTfmDelays -= OnBusinessInvalidTfmDelays;

            // The selected layout is deactivated while in setup; PostSetupToAcquisition activates
            // it again.
            DisplaySettings.Layout.Selected.Value.Deactivate();

            // Links the current group selection to the probe assembly selector for the duration of
            // setup.
            _groupProbeAssemblySynchronizer = new GroupProbeAssemblySynchronizer(Groups.CurrentSelection,
                _probeAssemblySelector);

            DisplaySettings.LayoutSettings.Layout.ActivateOnSelection = false;

            // Saves part type and scan orientation so PostSetupToAcquisition can detect a change.
            BackupSpecimenAttributes();
        }

        private void PostSetupToAcquisition()
        {
            // Disposed before the group check, so the setup link is released even when the method
            // throws.
            _groupProbeAssemblySynchronizer?.Dispose();
            // Leaving setup requires at least one group; otherwise an InvalidOperationException is
            // thrown.
            if (InternalGroups.Count == 0)
            {
                throw new InvalidOperationException("Can't exit setup state with no group.");
            }

            //Group should be forced when exiting setup, otherwise when selecting setup while acquisition is running, synchronization will not occur.
            InternalGroups.ForceCurrentGroupChange();
            // Reactivates the layout deactivated on entering setup, clearing its configuration and
            // updating the merged scan axis without showing it.
            DisplaySettings.Layout.Selected.Value.Activate(clearConfiguration: true, show: false, updateMergedScanAxis: true);

            ConfigureTofdGroups();

            // The scan end is recomputed only when the part type or scan orientation differs from
            // the values saved on entering setup.
            if (!_specimen.ArePartTypeAndScanOrientationEquals(_initialPartType, _initialScanOrientation))
            {
                UpdateScanEndFromSpecimen();
            }
        }

        private void PreAcquisitionToCalibration()
        {
            // The acquisition rate is saved on entering calibration and restored by
            // PostCalibrationToAcquisition.
            _acquisitionController.BackupRate();
            _groupProbeAssemblySynchronizer = new GroupProbeAssemblySynchronizer(Groups.CurrentSelection,
                _probeAssemblySelector);
            // Sizing types are saved so that groups switched to DGS during calibration can be
            // detected afterwards.
            BackupSizingAttributes();
        }

        private void PostCalibrationToAcquisition()
        {
             // Restores the rate saved by PreAcquisitionToCalibration.
             _acquisitionController.RestoreRate();
            _groupProbeAssemblySynchronizer?.Dispose();
            // Runs after the synchronizer is disposed, using the sizing types saved on entering
            // calibration.
            TryUpdateReadingsFromDgsSizingType();
        }

        /// <summary>
        /// PreAcquisitionToSetup
        /// </summary>
        private void BackupSpecimenAttributes()
        {
            _initialPartType = _specimen.PartType.Value;
            // Orientation is nullable, since a part type may have no scan orientation.
            _initialScanOrientation = _specimen.GetScanOrientation();
        }

        /// <summary>
        /// PreAcquisitionToCalibration
        /// </summary>
        private void BackupSizingAttributes()
        {
            // Keyed by group ID; two groups with the same ID would make ToDictionary throw
            // ArgumentException.
            _initialGroupSizingTypes = Groups.CurrentSelection.AvailableValues.ToDictionary(g => g.ID, g => g.Sizing.SizingType.Value);
        }

        /// <summary>
        /// PostCalibrationToAcquisition
        /// </summary>
        private void TryUpdateReadingsFromDgsSizingType()
        {
            // Two reading rows, the E_SP readings and the DGS readings, applied as the reading
            // selection of each group that switched to DGS.
            var dgsReadings = new List<List<ReadingType>>
            {
                new List<ReadingType>
                {
                    ReadingType.E_SP_5,
                    ReadingType.E_SP_4,
                    ReadingType.E_SP_3,
                    ReadingType.E_SP_2,
                    ReadingType.E_SP_1
                },
                new List<ReadingType>
                {
                    ReadingType.DGS_Reflector,
                    ReadingType.DGS_Material,
                    ReadingType.DGS_Defect,
                    ReadingType.DGS_TCG,
                    ReadingType.DGS_Probe
                }
            };

            // Every group present now must also have been present at backup, since the saved
            // dictionary is indexed directly by ID.
            foreach (var group in Groups.CurrentSelection.AvailableValues)
            {
                // Only a change into DGS counts: a group going from another sizing type to DGS
                // gets the readings, while a group that was already DGS keeps its own selection.
                if (_initialGroupSizingTypes[group.ID] != group.Sizing.SizingType.Value && group.Sizing.SizingType.Value == SizingType.DGS)
                {
                    if (group == Groups.CurrentSelection.Value)
                    {
                        // The current group's readings go through the readings setter; other
                        // groups are changed directly on their own readings.
                        _readingsSettings.ReadingsSetter.SetCurrentReadings(dgsReadings);
                    }
                    else
                    {
                        group.Readings.SetReadingSelection(dgsReadings);
                    }
                }
            }
        }

        private void UpdateScanEndFromSpecimen()
        {
            // Part types other than Plate, Bar and Pipe leave the scan end untouched.
            switch (_specimen.PartType.Value)
            {
                case PartType.Plate:

                    InternalInspection.ResetToDefaultScanEnd();

                    break;
                case PartType.Bar:

                    if(_specimen.Bar.ScanOrientation.Value != ScanOrientation.Circumferential)
                    {
                        InternalInspection.ResetToDefaultScanEnd();
                    }
                    else
                    {
                        // The scan end is the bar circumference enlarged by ten percent: a
                        // diameter of 100 gives 100 × π × 1.1 ≈ 345.6.
                        _inspection.Patch.ScanEnd.Value = _specimen.Bar.Diameter.Value * Math.PI * 1.1; // Ratio 1.1
                    }

                    break;
                case PartType.Pipe:

                    if (_specimen.Pipe.ScanOrientation.Value != ScanOrientation.Circumferential)
                    {
                        InternalInspection.ResetToDefaultScanEnd();
                    }
                    else
                    {
                        // The same rule applies to pipes using the outer diameter: 50 gives 50 × π
                        // × 1.1 ≈ 172.8.
                        _inspection.Patch.ScanEnd.Value = _specimen.Pipe.OuterDiameter.Value * Math.PI * 1.1; // Ratio 1.1
                    }

                    break;
            }
        }

        public void ConfigureTofdGroups()
        {
            // Only conventional groups using the TOFD technique are configured; a new
            // configuration object is built for each of them.
            foreach(var Group in InternalGroups)
            {
                if(Group.FormationSettings.Type.Value == FormationType.Conventional)
                {
                    if(Group.FormationSettings.Conventional.Value.InspectionTechnique.Value == InspectionTechnique.TOFD)
                    {
                        TofdGroupConfiguration autoTofdGroupConfiguration = new TofdGroupConfiguration(Group, Specimen, CursorPositions);
                        // The group is configured before its cursors, which are placed through the
                        // shared CursorPositions.
                        autoTofdGroupConfiguration.Configure();
                        autoTofdGroupConfiguration.ConfigureCursors();
                    }
                }
            }
        }

        private void AttachToBusiness()
        {
            // The percentage mode is reset to 200 without writing it back to the business core,
            // and loaded probes are cleared before the components reattach.
            DisplaySettings.SetPercentageModeWithoutChangingBusiness(200d); // default percentage mode
            ProbeSources?.ClearLoadedProbes();
            _specimen.AttachToBusiness();
            _inspection.AttachToBusiness();
            InternalConventionalTechnology.AttachToBusiness();
            InternalPhasedArrayTechnology.AttachToBusiness();
            InternalGroups.AttachToBusiness();
            DisplaySettings.AttachToBusiness();
            _acquisitionController.AttachToBusiness();
            CursorPositions.AttachToBusiness();
            // These subscriptions mirror the removals in DetachFromBusiness, so an attach after
            // each detach keeps one handler per event.
            _businessCore.ParameterAdjusted += OnBusinessParameterAdjusted;
            _businessCore.InvalidTfmDelays += OnBusinessInvalidTfmDelays;
            _businessCore.DataPipeline.TrackedContextChanged += OnTrackedContextChanged;
            // Invalid TFM delays are re-evaluated after reattaching, with the handler above
            // already in place to forward any result.
            _businessCore.FullMatrixCaptureTechnology.HandleInvalidTfmDelays();
            // While attached, any setup change reported by the watcher marks the setup as changed.
            _businessCore.SetupChangedWatcher.SetupChanged += OnSetupChangedWatcherSetupChanged;
        }

        /// <summary>
        /// Counterpart of AttachToBusiness, used as the enter step of GetDetachAttachBusinessScope.
        /// </summary>
        private void DetachFromBusiness()
        {
            DisplaySettings.DetachFromBusiness();
            _specimen.DetachFromBusiness();
            _inspection.DetachFromBusiness();
            InternalConventionalTechnology.DetachFromBusiness();
            InternalPhasedArrayTechnology.DetachFromBusiness();
            InternalGroups.DetachFromBusiness();
            _acquisitionController.DetachFromBusiness();
            CursorPositions.DetachFromBusiness();

            _businessCore.ParameterAdjusted -= OnBusinessParameterAdjusted;
            _businessCore.InvalidTfmDelays -= OnBusinessInvalidTfmDelays;
            _businessCore.DataPipeline.TrackedContextChanged -= OnTrackedContextChanged;

            _businessCore.SetupChangedWatcher.SetupChanged -= OnSetupChangedWatcherSetupChanged;
        }

        private void OnSetupChangedWatcherSetupChanged(string sourceOfChange)
        {
            // Any reported change marks the setup as changed, whatever its source, without
            // checking the notification flag.
            DisplaySettings.SetIsSetupChange(true);
        }

        /// <summary>
        /// Initialize Null Coerced Property with roster probes 
        /// </summary>
        private void InitializeProbeAssemblySelector(
            out NullCoercedChoicePropertyDecorator<IProbeAssembly> probeAssemblySelector,
            out LocalObservableList<IProbeAssembly> probeAssemblySelectorProbes)
        {
            // The out parameters alias the readonly fields, so after this assignment
            // _probeAssemblySelectorProbes already refers to the new list and the next call fills
            // it.
            probeAssemblySelectorProbes =
                new LocalObservableList<IProbeAssembly>(NotificationLockProvider.PropertyChangedLock);
            UpdateProbeAssemblyList(_probeAssemblySelectorProbes);

            // Selects the first assembly in list order, multi-element first, or null when no
            // assembly exists.
            var firstAvailableProbe = probeAssemblySelectorProbes.Count == 0 ? (IProbeAssembly)null : probeAssemblySelectorProbes[0];
            // The available items come from the external list, so later refills of that list
            // change the choices without rebuilding the property.
            var source = new ChoiceValueBuilder<IProbeAssembly>
            {
                NotificationLock = NotificationLockProvider.PropertyChangedLock
            }.SetValue(firstAvailableProbe).SetAvailableItemsExternal(_probeAssemblySelectorProbes).
                SetReadOnly(false).BuildResult();

            var rawPropertyChoice = new ChoicePropertyBuilder<IProbeAssembly>
            {
                NotificationLock = NotificationLockProvider.PropertyChangedLock
            }.SetSourceValue(source).SetReadOnly(false).BuildResult();
            // The raw choice property is wrapped in the null-coercing decorator that callers see
            // through ProbeAssemblySelector.
            probeAssemblySelector = new NullCoercedChoicePropertyDecorator<IProbeAssembly>(rawPropertyChoice);
        }

        /// <summary>
        /// Update Null Coerced Probe Options
        /// </summary>
        private void UpdateProbeAssemblySelector()
        {
            UpdateProbeAssemblyList(_probeAssemblySelectorProbes);
        }

        private void OnProbeAssembliesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Rebuilds the whole list on every change of any connector, regardless of the kind of
            // change.
            UpdateProbeAssemblySelector();
        }

        /// <summary>
        /// Update Probe List 
        /// </summary>
        private void UpdateProbeAssemblyList(LocalObservableList<IProbeAssembly> list)
        {
            // Assemblies are gathered in a fixed order: phased array multi-element, then phased
            // array single-element, then conventional.
            var probeAssemblies = new List<IProbeAssembly>();

            foreach (var probeAssembly in InternalPhasedArrayTechnology.MultiElementConnector.ProbeAssemblies)
            {
                probeAssemblies.Add(probeAssembly);
            }

            foreach (var probeAssembly in InternalPhasedArrayTechnology.SingleElementConnector.ProbeAssemblies)
            {
                probeAssemblies.Add(probeAssembly);
            }


            foreach (var probeAssembly in InternalConventionalTechnology.Connector.ProbeAssemblies)
            {
                probeAssemblies.Add(probeAssembly);
            }

            // The combined list is passed to Swap on the selector's backing list.
            list.Swap(probeAssemblies);
        }

        /// <summary>
        /// A scope wrapper which basically functions as a use of the using statement in C#.
        /// where all of the inner contents of the using statement are in a different function.
        /// calls DetachFromBusiness on enter and AttachToBusiness on exit. Currently the semantics of this 
        /// is for usage when keeping setup in memory but loading from file.
        /// This method is more or less retrieved from the legacy codebase.
        /// </summary>
        /// <returns></returns>
        public ScopeWrapper GetDetachAttachBusinessScope()
        {
            // Detach runs when the scope is created and attach when it is disposed, so code inside
            // a using block runs with the model detached from the business core.
            return new ScopeWrapper(enterLogic: DetachFromBusiness, exitLogic: AttachToBusiness);
        }

        /// <summary>
        /// Extracts the setup from the ModelController
        /// </summary>
        /// <returns>The setup.</returns>
        public ModelSetup ExtractSetup()
        {
            return SetupController.ExtractPresenterSetup();
        }

        /// <summary>
        /// Returns the validation types for this ModelController by validating the supplied setup.
        /// </summary>
        /// <returns>The validation types.</returns>
        /// <param name="setup">The setup to validate</param>
        public HashSet<ValidationType> ValidateSetup(ModelSetup setup)
        {
            return SetupController.ValidatePresenterSetup(setup);
        }

        /// <summary>
        /// Applies the setup to ModelController
        /// </summary>
        /// <returns>The set of adjustments applied</returns>
        /// <param name="setup"></param>
        public HashSet<AdjustmentType> ApplySetup(ModelSetup setup)
        {
            // Indications are cleared first; setup-change notifications are then suspended only
            // for the duration of the apply.
            IndicationTable.Clear();
            using (GetStopNotifySetupChangedScopeWrapper())
            {
                return SetupController.ApplyPresenterSetup(setup);
            }
        }

        /// <summary>
        /// True when any group in the collection uses the given probe assembly.
        /// </summary>
        public bool AreGroupAttachedToProbe(IProbeAssembly probeAssembly)
        {
            return _groupCollection.AreGroupAttachedToProbeAssembly(probeAssembly);
        }

        public void RemoveAttachedGroups(IProbeAssembly probeAssembly)
        {
            // Removes every group that uses the assembly, not only the current one.
            InternalGroups.RemoveAllGroupsUsingProbeAssembly(probeAssembly);
        }

        public void Dispose()
        {
            // The calibration model is disposed first, and a running acquisition is paused before
            // handlers and components are released.
            _calibrationModel.Dispose();
            if (_acquisitionController.IsAcquisitionStarted)
            {
                _acquisitionController.PauseAcquisition();
            }
            // Tears down the static accessor created in the constructor.
            StateMachineAccessor.Dispose();
            Groups.CurrentSelection.PropertyChanged -= OnGroupPropertiesChanged;
            _businessCore.ParameterAdjusted -= OnBusinessParameterAdjusted;
            _businessCore.InvalidTfmDelays -= OnBusinessInvalidTfmDelays;
            _businessCore.DataPipeline.TrackedContextChanged -= OnTrackedContextChanged;
            Units.Instance.DistanceUnitType.ChoiceValue.ValueChanged -= OnDistanceUnitChanged;
            // _specimen is unhooked before it is disposed so no configuration event arrives during
            // disposal.
            if(_specimen != null)
            {
                _specimen.ConfigurationChanged -= OnSpecimenConfigurationChanged;
                _specimen.Dispose();
            }
            // These fields are created only by InitializeStateMachine or on entering setup or
            // calibration, so they may still be null here.
            _readingUpdater?.Dispose();
            CursorPositions.Dispose();
            _groupProbeAssemblySynchronizer?.Dispose();
            _alarmSelection.Dispose();
            _readingsSettings.Dispose();
            _playbackCommandManager.Dispose();
            _businessPipelineConfigurator?.Dispose();
            _stateTransiter?.Dispose();
            IndicationTable.Dispose();
            _zoomAndPanLinkerCollection.Dispose();
            _groupsZoomLinkerSynchronizer.Dispose();
            GpuDestination?.Dispose();
            _layoutSelectors.Dispose();
            _layoutSelector.Dispose();
            _patchAxisContainer.Dispose();
            _dataHardwareInformationSettings.Dispose();
            InternalGeoLocation.Dispose();
        }

        public void UpdateDataFileHardwareInformation(HardwareInformationSettings hardwareSettings)
        {
            // Both the internal copy and the observable property are updated, so
            // ExtractHardwareInformationSetup and bound consumers agree.
            _internalDataHardwareInformationSettings = hardwareSettings;
            _dataHardwareInformationSettings.ObservableValue.Value = hardwareSettings;
        }

        public void ResetDataFileHardwareInformation()
        {
            // Returns both views to the live hardware settings.
            _internalDataHardwareInformationSettings = HardwareInformationSettings;
            _dataHardwareInformationSettings.ObservableValue.Value = HardwareInformationSettings;
        }

        public void UpdateTrackingMode()
        {
            Group currentGroup;
            // Does nothing when the selected group's ID is not in the group collection.
            if (!_groupCollection.TryGetById(Groups.CurrentSelection.Value.ID, out currentGroup))
            {
                return;
            }

            if (currentGroup.DataSource.Value == DataSourceType.Scope)
            {
                //Tracking mode is not applicable to group with Scope Data Source
                return;
            }

            // Reconfigures the current group's data source for the current business state and
            // applies it immediately.
            currentGroup.ConfigureDataSource(_businessStateMachine.CurrentState, applyConfiguration: true);
        }

        private void OnBusinessParameterAdjusted(IEnumerable<AdjustmentType> adjustment)
        {
            // Forwards business adjustments as model events; the subscription is removed while in
            // setup.
            _events.NotifyBusinessParameterAdjusted(adjustment);
        }

        private void OnBusinessInvalidTfmDelays(IEnumerable<GroupInformation> groupInformation)
        {
            _events.NotifyInvalidTfmDelays(groupInformation);
        }

        private void OnGainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores every property change except Value.
            if (e.PropertyName != "Value")
            {
                return;
            }

            var singleContextAScanConfigurators = _businessPipelineConfigurator.SingleContextAScan;
            var currentGroupId = Groups.CurrentSelection.Value.ID;
            // Found no description about the 60u. But it seems like a unique ID, named dataType. This unique ID is for envelope.
            if (!singleContextAScanConfigurators.ContainsKey(60u, currentGroupId))
            {
                return;
            }
            singleContextAScanConfigurators[PipelineFrequency.AScan, currentGroupId].ClearEnvelope();
        }

        private void OnGroupPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the selected value triggers the group update.
            if (e.PropertyName != "Value")
            {
                return;
            }
            UpdateCurrentGroup();
        }

        private void UpdateCurrentGroup()
        {
            // The old context handler is removed before the lookup, so when no group is selected
            // the method returns with no context handler attached.
            UnsubscribeContextSelector();

            var selectedGroup = InternalGroups.GetCurrentGroup();
            if (selectedGroup == null)
            {
                return;
            }

            // Amplitude, acquisition, readings and inspection axes are updated while acquisition
            // is paused, then the new group's context selector is hooked.
            using (_acquisitionController.GetPauseAcquisitionScope())
            {
                UpdateAmplitudeSettingsProperties();
                _acquisitionController.OnCurrentGroupChanged(selectedGroup.ID);
                _readingsSettings.SetCurrentGroup(selectedGroup);
                _inspection.UpdateRasterIndexAxis();
                _inspection.UpdateIncrementsNumericProperties();
            }

            SubscribeContextSelector();
        }

        private void UnsubscribeContextSelector()
        {
            // Nothing to remove when the previous group had no contexts.
            if (_currentContextSelector == null)
            {
                return;
            }
            _currentContextSelector.Contexts.PropertyChanged -= OnCurrentContextChange;
        }

        private void SubscribeContextSelector()
        {
            // Reads the contexts of the currently selected group; when it has none, the stored
            // selector is cleared so a later unsubscribe is skipped.
            var currentContexts = InternalGroups.CurrentSelection.Value.FormationSettings.Contexts.Value;
            if (currentContexts != null)
            {
                _currentContextSelector = currentContexts.ContextSelector;
                _currentContextSelector.Contexts.PropertyChanged += OnCurrentContextChange;
            }
            else
            {
                _currentContextSelector = null;
            }
        }

        private void OnDistanceUnitChanged(object sender, EventArgs e)
        {
            // Items that are not of the concrete Group type are skipped by the cast.
            foreach (var group in Groups)
            {
                (group as Group)?.OnDistanceUnitChanged();
            }
        }

        private void OnTrackedContextChanged(uint trackedContextId)
        {
            // When the current group has contexts, the tracked context ID from the business
            // pipeline becomes its selected context, converted from uint to int.
            var currentContexts = InternalGroups.GetCurrentContextsOrNull();
            if (currentContexts != null)
            {
                currentContexts.ContextSelector.SelectedContextID.Value = (int) trackedContextId;
            }
        }

        /// <summary>
        /// Update the databinding because the selected group can be changed.
        /// </summary>
        private void UpdateAmplitudeSettingsProperties()
        {
            // Removes the handler from the previous group's gain before subscribing to the new
            // one, so exactly one gain carries it.
            if (_amplitudeSettings?.TotalGain != null)
            {
                _amplitudeSettings.TotalGain.PropertyChanged -= OnGainPropertyChanged;
            }

            // Assumes a current group is selected, since its amplitude settings are read directly.
            _amplitudeSettings = Groups.CurrentSelection.Value.AmplitudeSettings;
            _amplitudeSettings.TotalGain.PropertyChanged += OnGainPropertyChanged;
        }

        private ILayout GetCurrentLayout()
        {
            // No layout is reported in calibration or setup; in every other state the selected
            // layout is returned.
            var state = _stateMachine.CurrentState;
            if (state == State.Calibration)
            {
                return null;
            }
            if (state == State.Setup)
            {
                return null;
            }

            return DisplaySettings.Layout.Selected.Value;
        }

        private void ActivateModelSetupChanged()
        {
            // Marks the setup as changed only when notifications are active, no setup is loading,
            // and it is not already marked changed.
            if (_notifyModelASetupHasChangedIsActivated == false || DelegatedFileAccess.IsLoadingSetup() == true || DisplaySettings.IsSetupChanged.Value == true)
            {
                return;
            }

            DisplaySettings.SetIsSetupChange(true);
        }

        private void ShowCursorsAndLabels()
        {
            // Turns on both the cursors and their values.
            DisplaySettings.ShowCursor.Value = true;
            DisplaySettings.ShowCursorValues.Value = true;
        }

        /// <summary>
        /// If setup is loaded set through stop notify the ModelASetupHasChanged
        /// </summary>
        /// <returns>true if loading setup</returns>
        private ScopeWrapper GetStopNotifySetupChangedScopeWrapper()
        {
            // The flag is cleared on enter and set back to true on exit, regardless of its
            // previous value.
            return new ScopeWrapper(() => { _notifyModelASetupHasChangedIsActivated = false; }, () => { _notifyModelASetupHasChangedIsActivated = true; });
        }

        private void OnCurrentContextChange(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the selected context value counts as a setup modification.
            if(e.PropertyName == "Value")
            {
                ActivateModelSetupChanged();
            }
        }

        public HardwareInformationSetup ExtractHardwareInformationSetup()
        {
            // Extracts from the data-file hardware information, which is the live hardware until a
            // data file replaces it.
            return _internalDataHardwareInformationSettings.ExtractSetup();
        }
    }
}
