/*
 * Runs the DGS calibration session for the group held by the selector when the object is built.
 * The constructor resolves gate I, builds the amplitude tolerance and three context selectors, and
 * registers C-scan and envelope pipelines that feed the acquisition controller. It then sets the
 * correction type from the reflector type and marks the session initialized. CalculateDgs takes an
 * echo position and amplitude, either passed in or read from the registered C-scan samples, and
 * checks the amplitude against the reference amplitude plus or minus half the tolerance before
 * handing it to DgsEditor. AcceptCalibration, Reset and Leave share the initialized flag and the
 * accept-availability value; Leave discards an unaccepted calibration and disposes everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Pipeline;
using static Minoza.BusinessCore.Pipeline.SourceContextConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Builders;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Reading;
using Minoza.Model.Tool.Converter;
using Minoza.Model.Tool.Property;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration;
using Minoza.Model.UltrasoundTechnology.Gate;
using IGate = Minoza.Model.UltrasoundTechnology.Gate.IGate;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.UltrasoundTechnology.Calibration.DGS
{
    /// <summary>
    /// Holds one calibration session for a single group. The group is read from the selector once,
    /// in the constructor, and kept in _targetGroup, so a later change of the selector's value does
    /// not retarget this session.
    /// </summary>
    internal class DgsCalibration : IDgsCalibration
    {
        #region Fields

        /// <summary>
        /// Exposed through ContextSelector. A change of its selected ID updates the angle used by
        /// both unit converters. Its current context also supplies the context source of the
        /// single-context C-scan and the beam delay that CalculateDgs subtracts.
        /// </summary>
        private readonly CalibrationContextSelector _contextSelector;
        private readonly IChoiceProperty<IGroup> _groupSelector;
        private readonly Group _targetGroup;
        private readonly ICalibrationAcquisitionController _calibrationAcquisitionController;
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private readonly ICalibrationReadingConfigurator _readingsConfigurator;
        private readonly CalibrationReadingSetter _calibrationReadingSetter;
        private readonly ConfigurationGatePositionsAccessor _configurationGatePositionsAccessor;
        private readonly IDisplaySettings _displaySettings;
        private readonly IPalettes _palettes;
        /// <summary>
        /// Set true at the end of the constructor and false in Leave. While false, ContextSelector,
        /// AmplitudeTolerance and Readings return null, EnsureInitialized throws, and total gain
        /// changes no longer clear the envelopes.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Read by AddGateSynchronizationPipelineConfigurationIfRequired together with
        /// _isAScanSynchroOnGateI. The gate-window pipeline is added only when this is true and the
        /// A-scan flag is false.
        /// </summary>
        private readonly bool _isPositionGateSynchroOnGateI;
        private readonly bool _isAScanSynchroOnGateI;

        /// <summary>
        /// Reading types handed to CalibrationReadingSetter when a reading configurator factory is
        /// supplied. Leave later passes an empty list through the same setter.
        /// </summary>
        private static readonly ReadingType[] ReadingTypes =
        {
            ReadingType.Gate,
            ReadingType.BeamDelay,
            ReadingType.VelocityWedge,
            ReadingType.RefractedAngle,
            ReadingType.RefractionPoint,
            ReadingType.TrueDepth,
            ReadingType.Projection,
            ReadingType.TrueDepthCorrectedSoundPath,
            ReadingType.ProjectionCorrectedSoundPath
        };

        private ModelUltrasoundUnitConverter _trueDepthToSoundPathConverter;
        private ModelUltrasoundUnitConverter _positionModelToBusinessConverter;
        private readonly IGate _gateA;
        /// <summary>
        /// Wraps the group's reference amplitude so that its availability can be overridden. The
        /// constructor locks it once the group is already calibrated.
        /// </summary>
        private readonly NumericPropertyDecorator<double> _referenceAmplitude;
        /// <summary>
        /// Bounded from 0 to CalculateToleranceMaximum, with a starting value of 5.
        /// ValidateIsSignalInToleranceZone uses half of this value on each side of the reference
        /// amplitude.
        /// </summary>
        private readonly BoundedValue<double> _amplitudeTolerance;
        private readonly NumericPropertyDecorator<double> _referenceAmplitudeTolerance;
        /// <summary>
        /// Writable backing value for the read-only IsAcceptCalibrationAvailable property. It
        /// becomes true only after a successful CalculateDgs and returns to false in
        /// AcceptCalibration and Reset.
        /// </summary>
        private readonly ObservableValue<bool> _isAcceptCalibrationAvailableValue;
        private readonly EmptyCyclePublisher _emptyCyclePublisher;
        private readonly ChoiceValue<UltrasoundCorrectionType> _ultrasoundCorrectionTypeValue;
        private readonly IMergedAxisUpdater _mergedAxisUpdater;
        /// <summary>
        /// This selector and _lastContextSelector are pinned to the first and last context.
        /// GetContextIds reads their IDs to build the inclusive range of contexts sent to both
        /// envelope pipelines.
        /// </summary>
        private readonly IContextSelector _firstContextSelector;
        private readonly IContextSelector _lastContextSelector;
        /// <summary>
        /// When true, ConfigurePipeline stops after the gate-synchronization step and skips
        /// envelope and C-scan registration. In that mode, Leave also removes the gate window
        /// again.
        /// </summary>
        private readonly bool _isAcquisitionPipelineConfigurator;
        /// <summary>
        /// Returned by the single-context C-scan registration for the gate A position (true depth,
        /// distance angle correction) and the gate A amplitude. CalculateDgs reads samples by these
        /// identifiers, and AutoSetToReference uses the amplitude one.
        /// </summary>
        private readonly CScanDataIdentifier _dataIdPosition;
        private readonly CScanDataIdentifier _dataIdAmplitude;
        /// <summary>
        /// Null when the constructor is called with isNeedLayout false. Leave deactivates it and
        /// Dispose disposes it, both through null checks.
        /// </summary>
        private readonly IInternalLayout _layoutDisplayed;

        #endregion

        #region Events

        /// <summary>
        /// Raised by Leave after an uncalibrated state is reset and after gate synchronization is
        /// removed. It fires before the layout is deactivated and the session is disposed.
        /// </summary>
        public event LeavedEventHandler Leaved;
        /// <summary>
        /// Raised by CalculateDgs when the echo amplitude falls outside the tolerance window. In
        /// that case the editor is not called and accept availability is left unchanged.
        /// </summary>
        public event Action InvalidSignalTolerance;

        #endregion

        #region Constructor

        public DgsCalibration(IChoiceProperty<IGroup> groupSelector,
            ICalibrationAcquisitionController calibrationAcquisitionController,
            IBusinessPipelineConfigurator businessPipelineConfigurator,
            ICalibrationReadingConfiguratorFactory readingConfiguratorFactory,
            ICalibrationService businessCalibration, IDisplaySettings displaySettings, IPalettes palettes,
            EmptyCyclePublisher emptyCyclePublisher, IMergedAxisUpdater mergedAxisUpdater, bool isPositionGateSynchro,
            bool isAScanSynchro, bool isNeedLayout = true, bool isNeedUpdateGate = true,
            bool isAcquisitionPipelineConfigurator = false, bool isEditableContextSelector = true)
        {
            // Only these four arguments are checked here. readingConfiguratorFactory may be null,
            // and then no readings or reading setter are configured.
            groupSelector.ThrowIfNull(nameof(groupSelector));
            calibrationAcquisitionController.ThrowIfNull(nameof(calibrationAcquisitionController));
            businessPipelineConfigurator.ThrowIfNull(nameof(businessPipelineConfigurator));
            businessCalibration.ThrowIfNull(nameof(businessCalibration));

            _groupSelector = groupSelector;
            // A direct cast, so it throws InvalidCastException if the selected IGroup is not a
            // Group.
            _targetGroup = (Group) groupSelector.Value;
            _calibrationAcquisitionController = calibrationAcquisitionController;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _displaySettings = displaySettings;
            _palettes = palettes;
            _emptyCyclePublisher = emptyCyclePublisher;
            _mergedAxisUpdater = mergedAxisUpdater;
            _isAcquisitionPipelineConfigurator = isAcquisitionPipelineConfigurator;

            var context = _targetGroup.BusinessPhasedArrayConventionalGroup;

            DgsEditor =
                new DgsEditor(businessCalibration, context, _targetGroup.CurveCompliance, false, State.Production);

            IsModificationByContext = _targetGroup.TimeCorrectedGainIsModificationByContext;

            // A private writable value backs a read-only property, so only this class can change
            // whether acceptance is offered.
            _isAcceptCalibrationAvailableValue = ValueBuilderPool.Instance
                .GetObservableValueBuilderInstance<bool>()
                .Reset()
                .SetValue(false)
                .BuildResult($"{nameof(IsAcceptCalibrationAvailable)}_Value");

            IsAcceptCalibrationAvailable = PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<bool>()
                .SetSourceValue(_isAcceptCalibrationAvailableValue)
                .SetReadOnly()
                .BuildResult("IsAcceptCalibrationAvailable_Property");

            // IsCalibrated mirrors the group's calibration-state flag rather than holding a copy
            // of it.
            var dgsIsAcquiredValue = context.CalibrationState.DistanceGainSizingCalibrated;

            IsCalibrated = PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<bool>()
                .SetSourceValue(dgsIsAcquiredValue)
                .SetReadOnly()
                .BuildResult(nameof(IsCalibrated));

            var referenceAmplitudeSource = _targetGroup.AmplitudeSettings.ReferenceAmplitude;
            _referenceAmplitude = new NumericPropertyDecorator<double>(referenceAmplitudeSource);
            // Reference amplitude and tolerance are editable only while the group is not
            // calibrated. This class sets that availability once, here, and does not recompute it
            // when IsCalibrated changes later.
            _referenceAmplitude.OverrideAvailability(!IsCalibrated.Value);

            // While the session is initialized, any change of the total gain clears the recorded
            // envelopes through OnGainPropertyChanged.
            _targetGroup.TotalGain.PropertyChanged += OnGainPropertyChanged;

            // The upper bound keeps the tolerance no larger than the reference amplitude's
            // distance to either of its bounds. For example, a reference of 80 within 0 to 100
            // gives min(80, 20) = 20. The resolution is taken from the context's reference
            // amplitude.
            _amplitudeTolerance = ValueBuilderPool.Instance
                .GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetUnitType(UnitType.Amplitude)
                .SetFullBoundary(0, CalculateToleranceMaximum())
                .SetFixedResolution(context.ReferenceAmplitude.Resolution)
                .SetValue(5)
                .BuildResult($"{nameof(AmplitudeTolerance)}_Value");

            var toleranceProperty = PropertyBuilderPool.Instance
                .GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_amplitudeTolerance)
                .SetUnit(UnitType.Amplitude)
                .AddUnitParameters(UnitType.Amplitude, new[] {0.1, 1, 10}, 1, 0)
                .BuildResult($"{nameof(AmplitudeTolerance)}_GroupProperty");

            // AmplitudeTolerance exposes this decorator, not the raw bounded value, so the
            // availability lock applies to consumers.
            _referenceAmplitudeTolerance = new NumericPropertyDecorator<double>(toleranceProperty);
            _referenceAmplitudeTolerance.OverrideAvailability(!IsCalibrated.Value);

            _referenceAmplitudeTolerance.IncrementsChoice.Value = 1;

            // Records the ID of the group's selected context at construction time, cast to int.
            InitialContextId =
                (int) _targetGroup.FormationSettings.Contexts.Value.ContextSelector.Contexts.Value.ID;

            // Three CalibrationContextSelector instances wrap the group's context selector. This
            // one is exposed and drives the angle updates. The other two are fixed at the first
            // and last context to build the context range.
            _contextSelector = new CalibrationContextSelector(
                _targetGroup.FormationSettings.Contexts.Value.ContextSelector,
                _businessPipelineConfigurator, _targetGroup.ID)
            {
                CanUpdateSource = isEditableContextSelector,
            };
            _contextSelector.SelectedContextID.PropertyChanged += OnSelectedContextIdPropertyChanged;

            _firstContextSelector =
                new CalibrationContextSelector(_targetGroup.FormationSettings.Contexts.Value.ContextSelector,
                    businessPipelineConfigurator, _targetGroup.ID);
            _firstContextSelector.Contexts.SelectFirst();

            _lastContextSelector =
                new CalibrationContextSelector(_targetGroup.FormationSettings.Contexts.Value.ContextSelector,
                    businessPipelineConfigurator, _targetGroup.ID);
            _lastContextSelector.Contexts.SelectLast();

            if (isNeedUpdateGate)
            {
                var gates = _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor
                    .GetCurrentGateSelector().AvailableValues;

                // First throws InvalidOperationException if the current gate selector has no gate
                // with the GateI ID.
                _gateA = gates.First(gate => gate.ID == GateIds.GateI);

                CalibrationUtils.SetThresholdToDefaultValue(_gateA.Threshold);

                _configurationGatePositionsAccessor =
                    new ConfigurationGatePositionsAccessor(_calibrationAcquisitionController.DataLock);
                _configurationGatePositionsAccessor.AddGate(_gateA);

                _gateA.ConfigurationType.Value = GateConfigurationType.Relative;

                GateAStart = _gateA.Start;
                GateAWidth = _gateA.Width;
                GateAThreshold = _gateA.Threshold;
            }

            // This configurator entry is keyed by Times1000 and the group ID. ConfigurePipeline
            // fetches the same entry again to set its context source and register the data
            // handler.
            var singleContextCScanDataConfigurator =
                businessPipelineConfigurator.SingleContextCScanData[PublishedCScanId.Times1000,
                    _targetGroup.ID];

            _dataIdPosition = singleContextCScanDataConfigurator.RegisterPositionGate(GateID.GateA,
                _gateA.EventType.Value, UltrasoundCorrectionType.TrueDepth,
                UltrasoundFoundation.AngleCorrectionType.Distance);

            _dataIdAmplitude =
                singleContextCScanDataConfigurator.RegisterAmplitudeGate(GateID.GateA,
                    _gateA.SignalPolarity.Value);

            _isPositionGateSynchroOnGateI = isPositionGateSynchro;
            _isAScanSynchroOnGateI = isAScanSynchro;
            if (readingConfiguratorFactory != null)
            {
                _readingsConfigurator = readingConfiguratorFactory.CreateCalibrationReadingConfigurator(_targetGroup);
                _calibrationReadingSetter =
                    new CalibrationReadingSetter(_readingsConfigurator, ReadingTypes.ToList());
            }

            // Runs in automatic mode (isManual false), which adds amplitude context tracking and
            // the first envelope. This constructor is the only caller in this class.
            ConfigurePipeline(false);

            // The value follows the group's correction type and falls back to Uncorrected when
            // that property's value is null. Its available items are copied from the group's
            // property.
            _ultrasoundCorrectionTypeValue = ValueBuilderPool.Instance
                .GetChoiceValueBuilderInstance<UltrasoundCorrectionType>(DiagnosticSingleton.HandlePropertyLogging)
                .SetValue(() => _targetGroup.UltrasoundCorrectionType?.Value ??
                                UltrasoundCorrectionType.Uncorrected, false)
                .SetAvailableItemsExternal(new LocalObservableList<UltrasoundCorrectionType>(
                    _targetGroup.UltrasoundCorrectionType.AvailableValues))
                .SetReadOnly()
                .BuildResult();

            // Must follow the creation of _ultrasoundCorrectionTypeValue, because the position
            // converter is built on it.
            InitializeUnitConverter();

            SetUltrasoundCorrectionType(
                GetAppropriateUltrasoundCorrectionType(ReflectorType
                    .Value));

            // Set before CreateLayout, because the layout factory receives ContextSelector and
            // AmplitudeTolerance, and both return null until this flag is true.
            _isInitialized = true;

            _layoutDisplayed = isNeedLayout ? CreateLayout() : null;

            // Subscribed last, so reflector changes made during construction are not handled
            // twice. Leave removes this handler.
            ReflectorType.PropertyChanged += ReflectorTypeChanged;
        }

        #endregion

        /// <summary>
        /// Ignores notifications for other properties and re-applies the reflector-to-correction
        /// mapping on each Value change.
        /// </summary>
        private void ReflectorTypeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ReflectorType.Value))
            {
                return;
            }

            SetUltrasoundCorrectionType(
                GetAppropriateUltrasoundCorrectionType(ReflectorType
                    .Value));
        }

        private UltrasoundCorrectionType GetAppropriateUltrasoundCorrectionType(
            DistanceGainSizingReflectorType reflector)
        {
            return reflector == DistanceGainSizingReflectorType.FND ||
                   reflector == DistanceGainSizingReflectorType.SDH
                ? UltrasoundCorrectionType.Corrected
                : UltrasoundCorrectionType.Uncorrected;
        }

        #region Pipeline

        /// <summary>
        /// Each pipeline configured here registers the acquisition controller's WriteData as its
        /// cycle handler, and the returned accessor is handed back to the controller. The second
        /// envelope (key index 1) collects gate A thickness positions over the context range.
        /// Automatic mode adds amplitude context tracking on gate start and a first envelope of
        /// gate A amplitudes. Manual mode instead sets the normal context source to the group's
        /// selected context.
        /// </summary>
        private void ConfigurePipeline(bool isManual)
        {
            AddGateSynchronizationPipelineConfigurationIfRequired();            

            // An acquisition configurator only gets the gate synchronization. It never registers
            // envelopes, the C-scan accessor or the context group.
            if (_isAcquisitionPipelineConfigurator) return;

            // Both envelopes use this same inclusive range of context IDs.
            var contextIds = GetContextIds();

            var secondEvelopeConfiguratorKey =
                PipelineConfigurationKey.Create(PipelineId.MultiContextAScanEnvelope, _targetGroup.ID, 1);
            var secondEvelopeConfigurator =
                _businessPipelineConfigurator.MultiContextEnvelopeCScanData[secondEvelopeConfiguratorKey];

            secondEvelopeConfigurator.SetDataType(DataType.Position, EchoType.Thickness);
            secondEvelopeConfigurator.SetSourceGate(GateID.GateA);
            secondEvelopeConfigurator.SetGateEventType(GateEventType.Edge);
            secondEvelopeConfigurator.SetContexts(contextIds);
            secondEvelopeConfigurator.SetAScanSynchronization(_targetGroup.AScanSynchronization.Value);

            var secondEvelopAccessorFirst =
                secondEvelopeConfigurator.RegisterCycleDataHandler(
                    _calibrationAcquisitionController.WriteData);
            _calibrationAcquisitionController.SetSecondEnvelopeGroupDataAccessor(secondEvelopAccessorFirst);

            var singleConfigurator = _businessPipelineConfigurator.SingleContextCScanData[
                PublishedCScanId.Times1000, _targetGroup.ID];

            // The C-scan source context is the one currently selected in the exposed selector, not
            // the pinned first or last selector.
            singleConfigurator.SetContextSource(_contextSelector.Contexts.Value.ID);
            
            if (isManual)
            {
                singleConfigurator.SetContextSourceNormal(_targetGroup.FormationSettings.Contexts.Value.ContextSelector
                    .Contexts.Value.ID);
            }
            else
            {
                singleConfigurator.SetAmplitudeContextTracking(GateID.GateA,
                    SourceCondition.OnGateStart);
                
                var firstEvelopeConfiguratorKey = PipelineConfigurationKey.Create(PipelineId.MultiContextAScanEnvelope, _targetGroup.ID);
                var firstEnvelopeConfigurator =
                    _businessPipelineConfigurator.MultiContextEnvelopeCScanData[firstEvelopeConfiguratorKey];
                
                firstEnvelopeConfigurator.SetDataType(DataType.Amplitude);
                firstEnvelopeConfigurator.SetSourceGate(GateID.GateA);
                firstEnvelopeConfigurator.SetGateEventType(GateEventType.Edge);
                firstEnvelopeConfigurator.SetContexts(contextIds);
                firstEnvelopeConfigurator.SetAScanSynchronization(_targetGroup.AScanSynchronization.Value);

                var firstEvelopAccessorFirst =
                    firstEnvelopeConfigurator.RegisterCycleDataHandler(
                        _calibrationAcquisitionController.WriteData);
                _calibrationAcquisitionController.SetFirstEnvelopeGroupDataAccessor(firstEvelopAccessorFirst);
            }
            
            var cScanGroupDataAccessor =
                singleConfigurator.RegisterCycleDataHandler(_calibrationAcquisitionController.WriteData);
            
            _calibrationAcquisitionController.SetCScanGroupDataAccessor(cScanGroupDataAccessor);

            // The group context is handed over after all the accessors have been set on the
            // controller.
            _calibrationAcquisitionController.SetContextGroup(_targetGroup.BusinessPhasedArrayConventionalGroup);
        }

        private void AddGateSynchronizationPipelineConfigurationIfRequired()
        {
            if (!_isPositionGateSynchroOnGateI || _isAScanSynchroOnGateI)
            {
                return;
            }

            if (_isAcquisitionPipelineConfigurator)
            {
                _businessPipelineConfigurator.ClearReadOnlyFlags();
            }

            var selector = _businessPipelineConfigurator.GateWindows[PublishedCScanId.Times1000, _targetGroup.ID];

            selector.SwapGateIds(new[] {(ushort) GateID.GateA});
            selector.SetUltrasoundCorrectionType(UltrasoundPositionCorrectionType.Uncorrected);
            var groupDataAccessor =
                selector.RegisterCycleDataHandler(_calibrationAcquisitionController.WriteData);

            _calibrationAcquisitionController.SetGateSynchronizationGroupDataAccessor(groupDataAccessor);

            if (_isAcquisitionPipelineConfigurator)
            {
                _businessPipelineConfigurator.ApplyConfiguration();
            }
        }

        /// <summary>
        /// Removes the group's gate-window entry. Read-only flags are cleared and the configuration
        /// re-applied only if it was already applied before the removal.
        /// </summary>
        private void RemoveGateSynchronizationPipelineConfiguration()
        {
            var isPipelineApplied = _businessPipelineConfigurator.IsConfigurationApplied;
            if (isPipelineApplied)
            {
                _businessPipelineConfigurator.ClearReadOnlyFlags();
            }

            var gateWindowKey = PipelineConfigurationKey
                .Create(PipelineId.GateWindowPosition, _targetGroup.ID);
            _businessPipelineConfigurator.GateWindows.Remove(gateWindowKey);

            if (isPipelineApplied)
            {
                _businessPipelineConfigurator.ApplyConfiguration();
            }
        }

        #endregion

        #region Properties

        protected int InitialContextId { get; }

        /// <summary>
        /// Returns null before the constructor finishes and after Leave.
        /// </summary>
        public IContextSelector ContextSelector => !_isInitialized ? null : _contextSelector;

        public INumericProperty<double> AScanStart => _targetGroup.AScanStart;

        public INumericProperty<double> AScanRange => _targetGroup.AScanRange;

        public INumericProperty<double> GeneralGain => _targetGroup.TotalGain;

        public INumericProperty<double> WarningCurve1 => DgsEditor.WarningCurve1;

        public INumericProperty<double> WarningCurve2 => DgsEditor.WarningCurve2;

        public INumericProperty<double> WarningCurve3 => DgsEditor.WarningCurve3;

        /// <summary>
        /// These three stay null when the constructor skips the gate setup.
        /// </summary>
        public INumericProperty<double> GateAStart { get; }
        public INumericProperty<double> GateAWidth { get; }
        public INumericProperty<double> GateAThreshold { get; }
        
        /// <summary>
        /// Returns the group's property directly, not the availability-locked _referenceAmplitude
        /// decorator. The tolerance check reads this value.
        /// </summary>
        public INumericProperty<double> ReferenceAmplitude => _targetGroup.ReferenceAmplitude;

        public INumericProperty<double> AmplitudeTolerance => !_isInitialized ? null : _referenceAmplitudeTolerance;

        public IValueProperty<bool> IsCalibrated { get; }

        public IValueProperty<bool> IsAcceptCalibrationAvailable { get; set; }

        public IValueProperty<bool> IsModificationByContext { get; }
        
        public uint SourceGroupId => _targetGroup.ID;

        public string SourceGroupUserName => _targetGroup.UserName.Value;

        /// <summary>
        /// Null when the session is not initialized or when no reading configurator factory was
        /// given.
        /// </summary>
        public IObservableReadOnlyList<IReading> Readings =>
            !_isInitialized ? null : _readingsConfigurator?.SelectedActiveReadings;

        public ILayout LayoutDisplayed => _layoutDisplayed;

        public IChoiceProperty<DistanceGainSizingReflectorType> ReflectorType => DgsEditor.ReflectorType;

        public INumericProperty<double> ReflectorDiameter => DgsEditor.ReflectorDiameter;

        public INumericProperty<double> CalibrationBlockAttenuation => DgsEditor.CalibrationBlockAttenuation;

        public INumericProperty<double> DeltaVk => DgsEditor.DeltaVk;

        public INumericProperty<double> RegistrationLevel => DgsEditor.RegistrationLevel;

        public INumericProperty<double> DeltaVt => DgsEditor.DeltaVt;

        public INumericProperty<double> SpecimenAttenuation => DgsEditor.SpecimenAttenuation;

        public IDgsEditor DgsEditor { get; }

        public bool IsProbeDual  => DgsEditor.IsProbeDual;

        /// <summary>
        /// Uses the DGS UT disposition for UT groups and the TCG automatic-calibration disposition
        /// otherwise. The current context angle is passed for both angle parameters of the scan
        /// configuration factory.
        /// </summary>
        private IInternalLayout CreateLayout()
        {
            var dispositionConverter = new SetupLayoutDispositionConverter();
            var lw = dispositionConverter.Convert(LayoutDispositionDatabase.TcgAutomaticCalibration);
         var layoutDisplayCalibration = _targetGroup.GroupTechnology.Value == Technology.Ut ? dispositionConverter.Convert(LayoutDispositionDatabase.DgsCalibrationUt) : lw;
            

            var builder = new LayoutBuilder(
                new CalibrationScanConfigurationFactory(ContextSelector, _groupSelector, _displaySettings, _palettes,
                    _emptyCyclePublisher, _contextSelector.CurrentContextAngle, _contextSelector.CurrentContextAngle,
                    true, _isPositionGateSynchroOnGateI, AmplitudeTolerance), _mergedAxisUpdater, _businessPipelineConfigurator,
                null, null, new NullZoomCommand {ThrowOnSet = true}, () => false);

            return builder.Build(layoutDisplayCalibration);
        }

        #endregion

        /// <summary>
        /// Guards AcceptCalibration, ClearEnvelope, Reset and Leave. Because Leave clears the flag,
        /// a second Leave throws InvalidOperationException.
        /// </summary>
        private void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("Uninitialized calibration cannot be used.");
            }
        }

        private void SetUltrasoundCorrectionType(UltrasoundCorrectionType ultrasoundCorrectionType)
        {
            if (ultrasoundCorrectionType == UltrasoundCorrectionType.Corrected)
            {
                _targetGroup.UltrasoundCorrectionType.Value = UltrasoundCorrectionType.Corrected;
                _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector()
                    .AvailableValues.First(gate => gate.ID == GateIds.GateI).ConfigurationType.Value =
                    GateConfigurationType.Relative;
            }
            else
            {
                _targetGroup.UltrasoundCorrectionType.Value = UltrasoundCorrectionType.Uncorrected;
                _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector()
                    .AvailableValues.First(gate => gate.ID == GateIds.GateI).ConfigurationType.Value =
                    GateConfigurationType.Absolute;
            }
        }

        #region Public methods

        /// <summary>
        /// The controller sets the reference using the gate A amplitude sample. The envelopes are
        /// then cleared, which requires an initialized session.
        /// </summary>
        public void AutoSetToReference()
        {
            _calibrationAcquisitionController.SetToReference(_dataIdAmplitude);

            ClearEnvelope();
        }

        /// <summary>
        /// Acceptance is withdrawn before the editor commits, so it is not offered again until
        /// another successful CalculateDgs.
        /// </summary>
        public void AcceptCalibration()
        {
            EnsureInitialized();
            _isAcceptCalibrationAvailableValue.Value = false;
            DgsEditor.AcceptCalibration();
        }
        
        /// <summary>
        /// Each missing argument is read from the registered C-scan samples. For the position, the
        /// context's beam delay, converted to time, is subtracted. For example, a sample of 12e-6
        /// with a beam delay of 2e-6 gives 10e-6. The amplitude sample is converted through the
        /// display's percentage mode.
        /// </summary>
        public void CalculateDgs(double? echoPosition = null, double? echoAmplitude = null)
        {
            var input = new DistanceGainSizingInput();

            if (echoPosition.HasValue)
            {
                input.EchoFullPathPositionInSecond = echoPosition.Value;
            }
            else
            {
                input.EchoFullPathPositionInSecond =
                    _calibrationAcquisitionController.GetCScanSample(_dataIdPosition).Value -
                    _contextSelector.Contexts.Value.BeamDelay.Value
                        .Convert(_contextSelector.Contexts.Value.BeamDelay.Unit, UnitType.Time);
            }

            if (echoAmplitude.HasValue)
            {
                input.EchoAmplitudeInPercent = echoAmplitude.Value;
            }
            else
            {
                var percentageModeConverter =
                    new PercentageModeUnitConverter(() => _displaySettings.PercentageMode.Value);
                input.EchoAmplitudeInPercent =
                    percentageModeConverter.Convert(
                        _calibrationAcquisitionController.GetCScanSample(_dataIdAmplitude).Value);
            }

            // On an out-of-tolerance amplitude, only the event is raised; the editor, reference
            // gain and acceptance are left untouched.
            if (!ValidateIsSignalInToleranceZone(input.EchoAmplitudeInPercent))
            {
                InvalidSignalTolerance?.Invoke();
                return;
            }

            // When the editor rejects the input, the method returns without activating the
            // reference gain or offering acceptance.
            if (!DgsEditor
                .CalculateDgs(input.EchoFullPathPositionInSecond, input.EchoAmplitudeInPercent))
            {
                return;
            }

            _targetGroup.InternalAmplitudeSettings.SetIsReferenceGainActivated(true);
            _isAcceptCalibrationAvailableValue.Value = true;
        }

        /// <summary>
        /// The window is centred on the reference amplitude and is as wide as the tolerance, with
        /// both ends inclusive. For example, a reference of 80 and a tolerance of 10 give 75 to 85,
        /// so 85 passes and 85.1 fails.
        /// </summary>
        private bool ValidateIsSignalInToleranceZone(double echoAmplitudeInPercent)
        {
            var minimumBound = ReferenceAmplitude.Value - AmplitudeTolerance.Value / 2;
            var maximumBound = ReferenceAmplitude.Value + AmplitudeTolerance.Value / 2;

            return echoAmplitudeInPercent >= minimumBound && echoAmplitudeInPercent <= maximumBound;
        }

        /// <summary>
        /// Delegates to Leave, so it has the same guard and the same teardown.
        /// </summary>
        public void LeaveCalibrationState()
        {
            Leave();
        }

        #endregion

        #region Envelope

        /// <summary>
        /// Clears the max A-scan envelope and the multi-context envelope only where the group has
        /// such a pipeline entry. Pipelines that were never configured, as in
        /// acquisition-configurator mode, are skipped.
        /// </summary>
        public void ClearEnvelope()
        {
            EnsureInitialized();

            var aScanConfiguratorSelector = _businessPipelineConfigurator.SingleContextAScan;

            if (aScanConfiguratorSelector.ContainsKey(PipelineId.SingleContextMaxAScanChoose,
                _targetGroup.ID))
                aScanConfiguratorSelector[PipelineId.SingleContextMaxAScanChoose, _targetGroup.ID].ClearEnvelope();

            var cScanConfigurator = _businessPipelineConfigurator.MultiContextEnvelopeCScanData;

            if (cScanConfigurator.ContainsKey(PipelineId.MultiContextAScanEnvelope, _targetGroup.ID))
                cScanConfigurator[PipelineId.MultiContextAScanEnvelope, _targetGroup.ID].ClearEnvelope();
        }

        #endregion

        #region IDgsCalibration Members

        /// <summary>
        ///     This method removes the calibration for the current context.
        /// </summary>
        public void Reset()
        {
            EnsureInitialized();
            _isAcceptCalibrationAvailableValue.Value = false;
            // The stored calibration is cleared and the reference gain deactivated before the
            // envelopes are cleared and the editor is reset.
            _targetGroup.CalibrationStates.ClearDistanceGainSizingCalibration();
            _targetGroup.AmplitudeSettings.IsReferenceGainActivated.Value = false;

            ClearEnvelope();

            DgsEditor.ResetCalibration();
        }

        /// <summary>
        ///     This method leave this calibration wizard. It laves the DGS calibration and clear the undone modifications.
        /// </summary>
        public void Leave()
        {
            // Teardown order: reset an unaccepted calibration, remove gate synchronization when in
            // acquisition-configurator mode, raise Leaved, deactivate the layout, clear the
            // readings, mark the session uninitialized, unsubscribe from reflector changes, then
            // dispose.
            EnsureInitialized();

            // When the group is not calibrated, Reset discards any computed but unaccepted result.
            // Reset runs here while the session is still initialized, so its guard passes.
            if (!IsCalibrated.Value)
                Reset();

            if (_isAcquisitionPipelineConfigurator)
            {
                RemoveGateSynchronizationPipelineConfiguration();
            }

            Leaved?.Invoke();

            _layoutDisplayed?.Deactivate();

            _calibrationReadingSetter?.SetCurrentReadings(new List<ReadingType>());

            // Cleared before Dispose, so the guarded accessors return null and later calls to the
            // guarded methods throw.
            _isInitialized = false;

            ReflectorType.PropertyChanged -= ReflectorTypeChanged;

            Dispose();
        }

        #endregion

        #region Events

        /// <summary>
        /// Reacts only to changes of the gain's Value. Before initialization, or after Leave, the
        /// envelopes are left alone.
        /// </summary>
        private void OnGainPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(_targetGroup.TotalGain.Value))
                return;

            if (_isInitialized)
                ClearEnvelope();
        }

        /// <summary>
        /// Any property change on the selected context ID pushes the new context angle into the
        /// converters.
        /// </summary>
        private void OnSelectedContextIdPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateUnitsConverter();
        }

        /// <summary>
        /// Returns the smaller distance from the current reference amplitude to its minimum or
        /// maximum. For example, 30 within 0 to 100 gives min(30, 70) = 30. It is evaluated once,
        /// so the tolerance bound does not follow later reference changes.
        /// </summary>
        private double CalculateToleranceMaximum()
        {
            var referenceAmplitude = _targetGroup.AmplitudeSettings.ReferenceAmplitude;

            var distanceToMinimum = referenceAmplitude.Value - referenceAmplitude.Minimum;
            var distanceToMaximum = referenceAmplitude.Maximum - referenceAmplitude.Value;

            return Math.Min(distanceToMinimum, distanceToMaximum);
        }

        /// <summary>
        /// Builds the inclusive range from the first to the last context ID. For example, IDs 0 and
        /// 3 give 0, 1, 2, 3. If the last is below the first, Math.Max yields a count of 0 and the
        /// list is empty.
        /// </summary>
        protected IReadOnlyList<uint> GetContextIds()
        {
            var index = _firstContextSelector.SelectedContextID.Value;
            var indexMax = _lastContextSelector.SelectedContextID.Value;
            var result = Enumerable.Range(index, Math.Max(0, indexMax - index + 1)).Select(i => (uint)i).ToList();
            return result;
        }

        #endregion

        #region Unit Converter

        /// <summary>
        /// An absolute gate maps to Uncorrected. A relative gate maps to Corrected, and so does a
        /// null _gateA, because the null-conditional comparison then is false.
        /// </summary>
        private UltrasoundCorrectionType GetGateAUltrasoundCorrectionType()
        {
            return _gateA?.ConfigurationType.Value == GateConfigurationType.Absolute
                ? UltrasoundCorrectionType.Uncorrected
                : UltrasoundCorrectionType.Corrected;
        }

        /// <summary>
        /// Both converters start with the refracted angle of context 0. UpdateUnitsConverter
        /// replaces that angle when the selected context changes.
        /// </summary>
        private void InitializeUnitConverter()
        {
            var angleProperty = _targetGroup.BusinessPhasedArrayConventionalGroup.Contexts[0].BeamPositioning.RefractedAngle;
            var totalVelocityProperty = _targetGroup.BusinessPhasedArrayConventionalGroup.Velocity.TotalVelocity;

            _trueDepthToSoundPathConverter = null;
            if (_gateA != null)
            {
                // The correction type is captured into a fresh value here, before
                // SetUltrasoundCorrectionType runs in the constructor. Later reflector-driven gate
                // changes do not update this converter's correction value.
                var ultrasoundCorrectionType = GetGateAUltrasoundCorrectionType();
                var ultrasoundCorrectionTypeValue = ValueBuilderPool.Instance
                    .GetObservableValueBuilderInstance<UltrasoundCorrectionType>()
                    .SetValue(ultrasoundCorrectionType).BuildResult();

                _trueDepthToSoundPathConverter = new ModelUltrasoundUnitConverter(ultrasoundCorrectionTypeValue,
                    totalVelocityProperty,
                    UnitType.Depth,
                    UltrasoundFoundation.PathCorrectionType.Uncorrected, UltrasoundFoundation.AngleCorrectionType.Axis,
                    angleProperty);
            }

            // Built on _ultrasoundCorrectionTypeValue, whose getter reads the group's current
            // correction type.
            _positionModelToBusinessConverter = new ModelUltrasoundUnitConverter(
                _ultrasoundCorrectionTypeValue,
                totalVelocityProperty,
                UnitType.Time,
                UltrasoundFoundation.PathCorrectionType.Corrected, UltrasoundFoundation.AngleCorrectionType.Uncorrected,
                angleProperty);
        }

        /// <summary>
        /// Requires InitializeUnitConverter to have run. It is only reached through selection
        /// changes on _contextSelector.
        /// </summary>
        private void UpdateUnitsConverter()
        {
            _positionModelToBusinessConverter.UltrasoundUnitConverter.Angle = _contextSelector.CurrentContextAngle.Value;
            if (_trueDepthToSoundPathConverter != null)
            {
                _trueDepthToSoundPathConverter.UltrasoundUnitConverter.Angle = _contextSelector.CurrentContextAngle.Value;
            }
        }

        #endregion
        
        #region IDisposable members

        /// <summary>
        /// Called by Leave at the end of teardown. Each disposal is null-conditional, so objects
        /// that were never created, such as a skipped gate accessor, converter or layout, are
        /// passed over.
        /// </summary>
        public void Dispose()
        {
            _referenceAmplitudeTolerance?.Dispose();
            _referenceAmplitude?.Dispose();
            _configurationGatePositionsAccessor?.Dispose();
            _readingsConfigurator?.Dispose();
            _positionModelToBusinessConverter?.Dispose();
            _trueDepthToSoundPathConverter?.Dispose();
            DgsEditor?.Dispose();
            _contextSelector?.Dispose();
            _amplitudeTolerance?.Dispose();
            _layoutDisplayed?.Dispose();
        }

        #endregion
    }
}
