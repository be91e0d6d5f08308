/*
 * Wraps one business-layer gate as a set of observable, UI-facing properties and keeps both sides
 * in step. Start and width are shown in the group's unit (nanoseconds or the current distance
 * unit) through an ultrasound unit converter, and each edit is converted back and written to the
 * business C-scan window, in depth for the linear configuration and in time otherwise. The
 * threshold is shown scaled by a percentage mode, and a re-entry flag keeps the gate's own
 * threshold writes from echoing back as change notifications. The enabled state drives read-only
 * flags on the other properties; several read-only states are computed by delegates and refreshed
 * only by explicit notifications, and most edits trigger a playback refresh. The constructor's
 * initialisation order matters because later steps read fields that earlier steps assign.
 */
using System;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Diagnostic;
using Minoza.Model.Playback;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.Tool.Property;
using UltrasoundFoundation;
using UltrasoundFoundation.Unit;
using RectificationType = Minoza.BusinessCore.RectificationType;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    public sealed class Gate : IInternalGate
    {
        /// <summary>
        /// Step sizes handed to the start and range properties when the display unit is
        /// millimetres; the same table serves both.
        /// </summary>
        private static readonly double[] GateIncrements = { 0.01, 0.1, 1, 10 };

        private static readonly double[] ImperialAndTimeGateStartIncrements =
            { 0.001, 0.05, 0.5, 1 }; // 'Imperial' = 'non-metric'

        /// <summary>
        /// Range steps for inch and nanosecond display; compared with the start table it adds a
        /// 0.005 step between 0.001 and 0.05.
        /// </summary>
        private static readonly double[] ImperialAndTimeGateRangeIncrements = { 0.001, 0.005, 0.05, 0.5, 1 };
        /// <summary>
        /// Local copy of the configuration choice. It is seeded from the business value once at
        /// construction and changed only through SetConfigurationType, which also decides the angle
        /// correction and how SetCscanWindow programs the window.
        /// </summary>
        private GateConfigurationType _configurationType;
        /// <summary>
        /// Set only while the threshold setter writes to the business threshold, so
        /// OnBusinessThresholdPropertyChanged ignores the notification that write raises.
        /// </summary>
        private bool _settingThreshold;
        /// <summary>
        /// Current percentage mode, read lazily by the threshold converter through a lambda, so a
        /// change here affects the next conversion without rebuilding anything.
        /// </summary>
        private double _percentageMode;
        private readonly BusinessCore.IGate _gate;
        private readonly UltrasoundUnitConverter<double> _ultrasoundUnitConverter;

        /// <summary>
        /// Threshold as seen through the percentage mode; it is the source of _thresholdProperty
        /// and is also written directly by OnPercentageModeChanged.
        /// </summary>
        private readonly BoundedValue<double> _thresholdScaledWithPercentageMode;

        public event EventHandler SynchronizationTypeChanged;
        public event Action IsEnabledChanged;
        public event Action<IGate> UpdateGateCycleHandler;
        public event Action ConfigureReadings;

        private readonly IVelocity _velocity;

        public uint ID
        {
            get { return _gate.ID; }
        }

        public IChoiceProperty<GateEventType> EventType
        {
            get { return _eventTypeProperty; }
        }

        public IValueProperty<bool> IsEnabled
        {
            get { return _isEnabled; }
        }

        public IChoiceProperty<GatePeakType> PeakType
        {
            get { return _peakTypeDecorator; }
        }

        public IChoiceProperty<GateSignalPolarity> SignalPolarity
        {
            get { return _signalPolarityProperty; }
        }

        public INumericProperty<double> Threshold
        {
            get { return _thresholdProperty; }
        }

        public INumericProperty<double> Start
        {
            get { return _startProperty; }
        }

        /// <summary>
        /// Width is backed by the range property, which writes the business RangeInDepth through
        /// SetRange.
        /// </summary>
        public INumericProperty<double> Width { get { return _rangeProperty; } }

        public IChoiceProperty<GateSynchronizationType> SynchronizationType
        {
            get { return _synchronizationTypeDecorator; }
        }

        public IValueProperty<bool> IsEditing
        {
            get { return _isEditing; }
        }

        public IChoiceProperty<GateConfigurationType> ConfigurationType
        {
            get { return _configurationTypeProperty; }
        }

        public uint AmplitudeDataSize { get { return _gate.AmplitudeDataSize; } }

        public IValueProperty<bool> AScanSynchronizationReadOnly
        {
            get
            {
                return _aScanSynchronizationReadOnly;
            }
        }

        //Start/Range and Refracted Angle
        private readonly NumericProperty<double> _startProperty;

        /// <summary>
        /// Gate range (exposed as Width), kept in the same display unit as _startProperty.
        /// </summary>
        private readonly NumericProperty<double> _rangeProperty;
        /// <summary>
        /// Refracted angle read once when the unit converter is built; its later changes are not
        /// pushed into the converter here.
        /// </summary>
        private readonly IObservableValue<double> _refractedAngle;
        private readonly ValueProperty<bool> _isEnabled;

        //Threshold
        private readonly NumericProperty<double> _thresholdProperty;

        //Configuration
        private readonly ChoiceProperty<GateConfigurationType> _configurationTypeProperty;

        //EventType
        private readonly ConvertibleChoiceProperty<BusinessCore.GateEventType, GateEventType>
            _eventTypeProperty;

        //Peak type
        private readonly ConvertibleChoiceProperty<BusinessCore.GatePeakType, GatePeakType> _peakTypeProperty;
        /// <summary>
        /// Wrapper that PeakType exposes so that choosing a peak type runs SetGatePeakType in
        /// addition to the plain property setter.
        /// </summary>
        private readonly SetterActionChoicePropertyDecorator<GatePeakType> _peakTypeDecorator;

        //Signal polarity
        private readonly ChoiceProperty<GateSignalPolarity> _signalPolarityProperty;

        //Synchronization type
        private readonly ConvertibleChoiceProperty<BusinessCore.SynchronizationSource, GateSynchronizationType>
            _synchronizationTypeProperty;
        /// <summary>
        /// Wrapper that SynchronizationType exposes; its setter action writes the business source
        /// and replays with soft processing.
        /// </summary>
        private readonly SetterActionChoicePropertyDecorator<GateSynchronizationType> _synchronizationTypeDecorator;
        /// <summary>
        /// Read-only flag for the synchronization type, computed by
        /// GetSynchronizationTypeReadOnlyStatus and refreshed only when notified.
        /// </summary>
        private readonly ObservableValue<bool> _synchronizationTypeExternalReadOnly;

        //Misc.
        private readonly ValueProperty<bool> _isEditing;
        /// <summary>
        /// Mirrors the business threshold's IsReadOnly; refreshed from
        /// OnBusinessThresholdPropertyChanged.
        /// </summary>
        private readonly ObservableValue<bool> _thresholdExternalReadOnly;
        /// <summary>
        /// Computed by GetConfigurationTypeReadOnly; refreshed when the business read-only changes,
        /// when SetConfigurationTypeReadOnly is called or when enabling changes.
        /// </summary>
        private readonly ObservableValue<bool> _configurationTypeExternalReadOnly;
        /// <summary>
        /// Computed by IsEventTypeReadOnly; refreshed from SetGateEnabledCallback and
        /// UpdateAvailableSynchronizationSource.
        /// </summary>
        private readonly ObservableValue<bool> _eventTypeExternalReadOnly;
        /// <summary>
        /// Colour looked up from the gate ID and applied to every property this gate builds.
        /// </summary>
        private readonly Color _gateColor;

        private readonly IGateSynchronizerSourceUpdater _gateSynchronizerSourceUpdater;
        private readonly IPlaybackCommandManager _playbackCommandManager;
        /// <summary>
        /// External lock on the configuration type, combined with the enabled state in
        /// GetConfigurationTypeReadOnly.
        /// </summary>
        private bool _configurationTypeReadOnly;
        /// <summary>
        /// External lock on the synchronization type, set by SetSynchronizationTypeReadOnly.
        /// </summary>
        private bool _isSynchronizationTypeReadOnly;
        private readonly RectificationType _rectificationType;
        /// <summary>
        /// Computed flag, true when the business gate is disabled or the A-scan synchronization
        /// read-only value is set; the start and range setters are given it.
        /// </summary>
        private readonly ObservableValue<bool> _synchronizationReadOnly;
        private readonly ValueProperty<bool> _aScanSynchronizationReadOnly;
        /// <summary>
        /// Writable backing value of the A-scan synchronization read-only property; it starts
        /// false.
        /// </summary>
        private readonly ObservableValue<bool> _aScanSynchronizationReadOnlyValue;

        /// <summary>
        /// Builds every wrapper property over the given business gate. The gate synchronizer source
        /// updater is not null-checked, but SetGateEnabledCallback, IsEventTypeReadOnly and
        /// OnEventTypePropertyChanged use it.
        /// </summary>
        public Gate(BusinessCore.IGate gate, double percentageMode, IVelocity velocity,
            IObservableValue<double> refractedAngle,
            UltrasoundCorrectionType groupUltrasoundCorrection,
            UltrasoundUnitType groupUltrasoundUnit, IGateSynchronizerSourceUpdater gateSynchronizerSourceUpdater,
            IPlaybackCommandManager playbackCommandManager, RectificationType rectificationType,
            AScanSynchronizationType ascanSynchronizationType)
        {
            if (gate == null)
            {
                throw new ArgumentNullException("gate");
            }

            if (velocity == null)
            {
                throw new ArgumentNullException("velocity");
            }

            if (refractedAngle == null)
            {
                throw new ArgumentNullException("refractedAngle");
            }

            if (playbackCommandManager == null)
            {
                throw new ArgumentNullException("playbackCommandManager");
            }

            _gate = gate;
            _percentageMode = percentageMode;
            _velocity = velocity;
            // GetGateColor reads ID, which comes from _gate, so this must follow the assignment
            // above.
            _gateColor = GetGateColor();
            _refractedAngle = refractedAngle;
            _gateSynchronizerSourceUpdater = gateSynchronizerSourceUpdater;
            _playbackCommandManager = playbackCommandManager;
            _rectificationType = rectificationType;

            // Must run first: it assigns _synchronizationReadOnly, which the start and range
            // setters below are given, and its delegate reads _aScanSynchronizationReadOnly, which
            // this same call assigns.
            InitializeAScanSynchronizationReadOnly(out _synchronizationReadOnly, out _aScanSynchronizationReadOnly, out _aScanSynchronizationReadOnlyValue);
            // Must precede the later initialisers because Start, Range, Threshold, PeakType and
            // ConfigurationType read IsEnabled.Value for their initial read-only state.
            InitializeIsEnabled(ascanSynchronizationType, out _isEnabled);
            InitializeConfigurationType(out _configurationTypeProperty, out _configurationTypeExternalReadOnly);
            // Must precede InitializeStart and InitializeRange, which take the converter and its
            // target unit.
            InitializeUltrasoundUnitConverter(out _ultrasoundUnitConverter, groupUltrasoundCorrection, groupUltrasoundUnit);
            InitializeStart(out _startProperty);
            InitializeRange(out _rangeProperty);
            // The out arguments are the fields themselves, so _thresholdScaledWithPercentageMode
            // is already assigned when the method reads it to build the threshold property.
            InitializeThreshold(out _thresholdProperty, out _thresholdScaledWithPercentageMode,
                                out _thresholdExternalReadOnly);
            InitializeEventType(out _eventTypeProperty, out _eventTypeExternalReadOnly);
            InitializePeakType(out _peakTypeProperty, out _peakTypeDecorator);
            InitializeSignalPolarity(out _signalPolarityProperty);
            InitializeSynchronizationType(out _synchronizationTypeProperty, out _synchronizationTypeDecorator,
                out _synchronizationTypeExternalReadOnly);
            _isEditing = InitializeIsEditing();

            // Follows the wave type so the converter velocity tracks the selected wave; undone in
            // Dispose.
            _velocity.WaveType.PropertyChanged += OnWaveTypeChanged;
            // Event type changes refresh the available synchronization sources and may raise
            // SynchronizationTypeChanged.
            _eventTypeProperty.PropertyChanged += OnEventTypePropertyChanged;
        }

        /// <summary>
        /// Detaches every handler attached in the constructor and initialisers, then disposes the
        /// built properties, observables and decorators.
        /// </summary>
        public void Dispose()
        {
            if(_velocity?.WaveType != null)
            {
                _velocity.WaveType.PropertyChanged -= OnWaveTypeChanged;
            }

            _gate.Threshold.PropertyChanged -= OnBusinessThresholdPropertyChanged;
            _gate.ConfigurationType.ReadOnlyChanged -= OnConfigurationTypeReadOnlyChanged;
            _eventTypeProperty.PropertyChanged -= OnEventTypePropertyChanged;

            _isEnabled?.Dispose();
            _configurationTypeProperty?.Dispose();
            _startProperty?.Dispose();
            _rangeProperty?.Dispose();
            _thresholdProperty?.Dispose();
            _eventTypeProperty?.Dispose();
            _peakTypeProperty?.Dispose();
            _peakTypeDecorator?.Dispose();
            _signalPolarityProperty?.Dispose();
            _synchronizationTypeExternalReadOnly?.Dispose();
            _synchronizationTypeDecorator?.Dispose();
            _synchronizationTypeProperty?.Dispose();
            _isEditing?.Dispose();
            _thresholdScaledWithPercentageMode?.Dispose();
            _thresholdExternalReadOnly?.Dispose();
            _configurationTypeExternalReadOnly?.Dispose();
            _synchronizationReadOnly?.Dispose();
            _aScanSynchronizationReadOnly?.Dispose();
            _aScanSynchronizationReadOnlyValue?.Dispose();
            _eventTypeExternalReadOnly.Dispose();
        }

        private bool GetSynchronizationReadOnly()
        {
            // Example: enabled gate with A-scan read-only false gives false; a disabled business
            // gate gives true whatever the A-scan flag is.
            return !_gate.IsEnabled.Value || _aScanSynchronizationReadOnly.Value;
        }

        /// <summary>
        /// Only forces IsEventTypeReadOnly to be re-evaluated, since it depends on the updater's
        /// A-scan synchronization state.
        /// </summary>
        public void UpdateAvailableSynchronizationSource()
        {
            _eventTypeExternalReadOnly.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Keeps the displayed threshold unchanged across a mode change when needToUpdate is true:
        /// the value is read under the old mode, the mode is swapped, and writing the same
        /// displayed value back converts it to a new business threshold under the new mode.
        /// </summary>
        internal void OnPercentageModeChanged(double percentageMode, bool needToUpdate)
        {
            double temp = Threshold.Value;
            _percentageMode = percentageMode;

            if(needToUpdate)
            {
                _thresholdScaledWithPercentageMode.Value = temp;
            }
        }

        /// <summary>
        /// Entry point correction is applied only when the group applies wave travel distance
        /// correction; any other correction type gives none. Same mapping as GetPathCorrection.
        /// </summary>
        internal void OnGroupUltrasoundCorrectionTypeChanged(UltrasoundCorrectionType groupUltrasoundCorrection)
        {
            if(groupUltrasoundCorrection == UltrasoundCorrectionType.WaveTravelDistanceCorrectionApplied)
            {
                _ultrasoundUnitConverter.TargetPathCorrection = PathCorrectionType.EntryPointCorrection;
            }
            else
            {
                _ultrasoundUnitConverter.TargetPathCorrection = PathCorrectionType.None;
            }
        }

        /// <summary>
        /// Time groups always display nanoseconds; other groups use the application-wide distance
        /// unit current at the time of the call.
        /// </summary>
        internal void OnGroupUltrasoundUnitTypeChanged(UltrasoundUnitType groupUltrasoundUnit)
        {
            if(groupUltrasoundUnit == UltrasoundUnitType.Time)
            {
                _ultrasoundUnitConverter.TargetUnit = UnitType.Nanosecond;
            }
            else
            {
                _ultrasoundUnitConverter.TargetUnit = Tool.Units.Instance.DistanceUnitType.Value;
            }
        }

        /// <summary>
        /// A converter in a time unit is left alone, so a distance unit change never overrides
        /// nanosecond display.
        /// </summary>
        internal void OnDistanceUnitChanged()
        {
            if(_ultrasoundUnitConverter.TargetUnit.GetUnitTypeCategory() != UnitCategory.Time)
            {
                _ultrasoundUnitConverter.TargetUnit = Tool.Units.Instance.DistanceUnitType.Value;
            }
        }

        /// <summary>
        /// The enabled flag is bound straight to the business IsEnabled; SetGateEnabledCallback
        /// runs when its value changes.
        /// </summary>
        private void InitializeIsEnabled(AScanSynchronizationType ascanSynchronizationType, out ValueProperty<bool> isEnabled)
        {
            const string isEnabledPrefix = "IsEnabled";

            // Only gate 0 under bottom-of-wire-B A-scan synchronization is locked; any other gate
            // or type is editable.
            bool isReadOnly = IsGateEnabledReadonly(ascanSynchronizationType);
            isEnabled =
                PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(
                    DiagnosticSingleton.HandlePropertyLogging, "InitializeIsEnabled")
                        .Reset()
                        .SetSourceValue(_gate.IsEnabled)
                        .SetValueChangedCallback(SetGateEnabledCallback)
                        .SetReadOnly(isReadOnly)
                        .BuildResult(isEnabledPrefix + "_Gate" + ID);

            isEnabled.UpdateDebugInformation(GetType().FullName, "InitializeIsEnabled");
        }

        /// <summary>
        /// Passes this gate to subscribers of UpdateGateCycleHandler; does nothing if none are
        /// attached.
        /// </summary>
        public void RaiseUpdateGateCycleHandler()
        {
            if(UpdateGateCycleHandler != null)
            {
                UpdateGateCycleHandler(this);
            }
        }

        /// <summary>
        /// Reacts to a change of the enabled flag. Playback runs first, then subscribers are told,
        /// then the dependent properties take read-only exactly when the gate is disabled.
        /// Configuration type and polarity use their own rules, and the computed read-only values
        /// are notified last because they are evaluated only on notification.
        /// </summary>
        public void SetGateEnabledCallback()
        {
            bool isEnabled = _isEnabled.Value;
            if(isEnabled)
            {
                // Enabling replays everything without refreshing C-scans; disabling asks playback
                // to replay only if gate synchronization needs it.
                _playbackCommandManager.PlayAllWithoutRefreshingCscans();
            }
            else
            {
                _playbackCommandManager.PlayAtIfGateSynchronized();
            }

            if(IsEnabledChanged != null)
            {
                IsEnabledChanged();
            }

            bool isReadOnly = !isEnabled;
            _startProperty.IsReadOnly = isReadOnly;
            _rangeProperty.IsReadOnly = isReadOnly;
            _thresholdProperty.IsReadOnly = isReadOnly;
            _eventTypeProperty.IsReadOnly = isReadOnly;
            _peakTypeProperty.IsReadOnly = isReadOnly;
            _configurationTypeProperty.IsReadOnly = GetConfigurationTypeReadOnly();
            _signalPolarityProperty.IsReadOnly = GetSignalPolarityReadOnly();
            // The synchronization sources available to other gates can depend on whether this gate
            // is enabled.
            _gateSynchronizerSourceUpdater.UpdateAvailableSynchronizationSource((GateID)(int)ID);

            _aScanSynchronizationReadOnlyValue.NotifyValuePropertyChanged();
            _eventTypeExternalReadOnly.NotifyValuePropertyChanged();
            _synchronizationTypeExternalReadOnly.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Locks or unlocks the configuration type from outside; the notification makes the
        /// computed read-only value re-evaluate.
        /// </summary>
        public void SetConfigurationTypeReadOnly(bool isReadOnly)
        {
            _configurationTypeReadOnly = isReadOnly;
            _configurationTypeExternalReadOnly.NotifyValuePropertyChanged();
        }

        private bool GetConfigurationTypeReadOnly()
        {
            // Example: unlocked externally but gate disabled gives true; both conditions must be
            // false for the choice to be editable.
            return _configurationTypeReadOnly || !_isEnabled.Value;
        }

        /// <summary>
        /// Recomputes whether the enabled flag itself can be changed when the A-scan
        /// synchronization type changes.
        /// </summary>
        public void SetAscanSynchronizationType(AScanSynchronizationType ascanSynchronizationType)
        {
            _isEnabled.IsReadOnly = IsGateEnabledReadonly(ascanSynchronizationType);
        }

        public void SetSynchronizationTypeReadOnly(bool isReadOnly)
        {
            _isSynchronizationTypeReadOnly = isReadOnly;
            _synchronizationTypeExternalReadOnly.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Gate 0 is the only gate that can be locked here.
        /// </summary>
        private bool IsGateEnabledReadonly(AScanSynchronizationType ascanSynchronizationType)
        {
            return (ID == 0) && (ascanSynchronizationType == AScanSynchronizationType.BottomOfWireB);
        }

        /// <summary>
        /// Builds three linked values: a writable boolean, a property over it whose change callback
        /// refreshes the computed flag, and the computed synchronization read-only flag that reads
        /// the property and the business enabled state.
        /// </summary>
        private void InitializeAScanSynchronizationReadOnly(out ObservableValue<bool> synchronizationReadOnly,
           out ValueProperty<bool> aScanSynchronizationReadOnly, out ObservableValue<bool> aScanSynchronizationReadOnlyValue)
        {
            aScanSynchronizationReadOnlyValue = new ObservableValueBuilder<bool>("_aScanSynchronizationReadOnly")
                                                .SetReadOnly(false)
                                                .SetValue(false)
                                                .BuildResult("_aScanSynchronizationReadOnly");

            aScanSynchronizationReadOnly =
                PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, "InitializeAScanSynchronizationReadOnly")
                        .Reset()
                        .SetSourceValue(aScanSynchronizationReadOnlyValue)
                        .SetValueChangedCallback(AScanReadOnlyValueChangedCallback)
                        .BuildResult("AScanSynchronizationReadOnly" + "_Gate" + ID);

            synchronizationReadOnly = new ObservableValueBuilder<bool>("InitializeAScanSynchronizationReadOnly")
                                      .SetReadOnly(true)
                                      .SetValue(GetSynchronizationReadOnly, false)
                                      .BuildResult(null);
        }

        /// <summary>
        /// Needed because _synchronizationReadOnly is computed by delegate and does not notice
        /// changes to its inputs on its own.
        /// </summary>
        private void AScanReadOnlyValueChangedCallback()
        {
            _synchronizationReadOnly.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Start is bound to the business StartInDepth and displayed through the unit converter.
        /// Edits go to SetStart instead of the source, so the business window is always set as a
        /// start and range pair.
        /// </summary>
        private void InitializeStart(out NumericProperty<double> start)
        {
            start =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(
                    DiagnosticSingleton.HandlePropertyLogging, "InitializeStart")
                        .SetSourceValue(_gate.CscanWindow.StartInDepth)
                        .SetUnit(_ultrasoundUnitConverter.TargetUnit)
                        .AddUnitParameters(UnitType.Millimeter, GateIncrements, 1, 2)
                        .AddUnitParameters(UnitType.Nanosecond, ImperialAndTimeGateStartIncrements, .05, 3)
                        .AddUnitParameters(UnitType.Inch, ImperialAndTimeGateStartIncrements, .05, 3)
                        .SetColor(_gateColor)
                        .SetUnitConverter(_ultrasoundUnitConverter)
                        .SetDelegatedSetter(SetStart, _synchronizationReadOnly, true)
                        .SetReadonly(!IsEnabled.Value)
                        .BuildResult("Start" + "_Gate" + ID);
            start.UpdateDebugInformation(GetType().FullName, "InitializeStart");
        }

        /// <summary>
        /// Mirrors InitializeStart for RangeInDepth, with its own step table and SetRange as the
        /// setter.
        /// </summary>
        private void InitializeRange(out NumericProperty<double> range)
        {
            range = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "InitializeRange")
                        .SetSourceValue(_gate.CscanWindow.RangeInDepth)
                        .SetUnit(_ultrasoundUnitConverter.TargetUnit)
                        .AddUnitParameters(UnitType.Millimeter, GateIncrements, 1, 2)
                        .AddUnitParameters(UnitType.Nanosecond, ImperialAndTimeGateRangeIncrements, .05, 3)
                        .AddUnitParameters(UnitType.Inch, ImperialAndTimeGateRangeIncrements, .05, 3)
                        .SetColor(_gateColor)
                        .SetUnitConverter(_ultrasoundUnitConverter)
                        .SetDelegatedSetter(SetRange, _synchronizationReadOnly, true)
                        .SetReadonly(!IsEnabled.Value)
                        .BuildResult("Width" + "_Gate" + ID);
            range.UpdateDebugInformation(GetType().FullName, "InitializeRange");
        }

        /// <summary>
        /// Builds the threshold in three layers: a computed read-only flag mirroring the business
        /// threshold, a bounded value converting between business units and percentage-mode units,
        /// and the numeric property shown to the user over that bounded value.
        /// </summary>
        private void InitializeThreshold(out NumericProperty<double> threshold,
            out BoundedValue<double> thresholdScaledWidthPercentageMode,
            out ObservableValue<bool> thresholdExternalReadOnly)
        {
            thresholdExternalReadOnly = new ObservableValueBuilder<bool>("InitializeThreshold")
                                              .SetReadOnly(true)
                                              .SetValue(() => _gate.Threshold.IsReadOnly, false)
                                              .BuildResult(null);

            var percentageModeUnitConverter = new PercentageModeUnitConverter(() => _percentageMode);
            IBoundedValue<double> businessThreshold = _gate.Threshold;
            // The lower bound is converted once under the mode current at construction; the upper
            // bound is fixed at 100.
            double min = percentageModeUnitConverter.Convert(businessThreshold.Minimum);
            thresholdScaledWidthPercentageMode =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "InitializeThreshold")
                    .SetValue(
                        () => percentageModeUnitConverter.Convert(businessThreshold.Value),
                        value =>
                        {
                            _settingThreshold = true;
                            businessThreshold.Value =
                                percentageModeUnitConverter.ConvertBack(value);
                            _settingThreshold = false;
                            _playbackCommandManager.PlayAllWithSoftProcessing();
                        })
                    .SetFullBoundary(min, 100)
                    .SetDelegatedResolution(() => businessThreshold.Resolution,
                        resolution =>
                        {
                            // Resolution is always taken from the business threshold and can't be
                            // set through this value.
                            throw new NotSupportedException("Cannot change resolution from this wrapper.");
                        })
                    .SetUnitType(businessThreshold.Unit)
                    .SetReadOnly(() => businessThreshold.IsReadOnly)
                    .BuildResult("Threshold_value");

            // Keeps the scaled value and read-only flag in step with changes made directly on the
            // business threshold; removed in Dispose.
            businessThreshold.PropertyChanged += OnBusinessThresholdPropertyChanged;

            string temp = "Threshold";
            threshold = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "InitializeThreshold")
                .SetSourceValue(_thresholdScaledWithPercentageMode)
                .SetUnit(businessThreshold.Unit)
                .AddUnitParameters(businessThreshold.Unit, new double[] { 1, 10 }, 1, 0)
                .SetReadonly(!IsEnabled.Value)
                .SetExternalReadOnly(thresholdExternalReadOnly)
                .SetColor(_gateColor)
                .BuildResult(temp + "_Gate" + ID);
            threshold.UpdateDebugInformation(GetType().FullName, "InitializeThreshold");
        }

        /// <summary>
        /// Event type is converted between business and model enums, and its editability comes only
        /// from the computed external read-only flag.
        /// </summary>
        private void InitializeEventType(out ConvertibleChoiceProperty<BusinessCore.GateEventType, GateEventType> eventType, out ObservableValue<bool> eventTypeExternalReadOnly)
        {
            eventTypeExternalReadOnly = new ObservableValueBuilder<bool>("InitializeEventType")
                                              .SetReadOnly(true)
                                              .SetValue(IsEventTypeReadOnly, false)
                                              .BuildResult("EventType_IsReadOnly");

            string temp = "EventType";
            eventType = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<BusinessCore.GateEventType, GateEventType>(DiagnosticSingleton.HandlePropertyLogging, "InitializeEventType")
                .SetSourceValue(_gate.EventType)
                .SetConverter(ModelEnumsConverter.GateEventTypeConverter)
                .SetExternalReadOnly(eventTypeExternalReadOnly)
                .SetColor(_gateColor)
                .BuildResult(temp + "_Gate" + ID);
            eventType.UpdateDebugInformation(GetType().FullName, "InitializeEventType");
        }

        /// <summary>
        /// Read-only while disabled, and also for gate 0 whenever the updater reports A-scan
        /// synchronization as enabled.
        /// </summary>
        private bool IsEventTypeReadOnly()
        {
            return !IsEnabled.Value || ((ID == 0) && _gateSynchronizerSourceUpdater.IsAScanSynchronizationEnabled);
        }

        /// <summary>
        /// The decorator receives the built property directly because PeakType exposes it, while
        /// Dispose and SetGateEnabledCallback still work on the raw property.
        /// </summary>
        private void InitializePeakType(out ConvertibleChoiceProperty<BusinessCore.GatePeakType, GatePeakType> peakType, out SetterActionChoicePropertyDecorator<GatePeakType> _peakTypeDecorator)
        {
            string temp = "PeakType";
            peakType =
                PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<BusinessCore.GatePeakType, GatePeakType>(DiagnosticSingleton.HandlePropertyLogging, "InitializePeakType")
                    .SetSourceValue(_gate.PeakType)
                    .SetConverter(ModelEnumsConverter.GatePeakTypeConverter)
                    .SetReadonly(!IsEnabled.Value)
                    .SetColor(_gateColor)
                    .BuildResult(temp + "_Gate" + ID);
            peakType.UpdateDebugInformation(GetType().FullName, "InitializePeakType");
            _peakTypeDecorator = new SetterActionChoicePropertyDecorator<GatePeakType>(peakType, SetGatePeakType);
        }

        /// <summary>
        /// The chosen value is not used here; the setter action only replays with soft processing
        /// and asks subscribers to reconfigure readings.
        /// </summary>
        private void SetGatePeakType(GatePeakType gatePeakType)
        {
            _playbackCommandManager.PlayAllWithSoftProcessing();
            if(ConfigureReadings != null)
            {
                ConfigureReadings();
            }
        }

        /// <summary>
        /// Unlike the other properties, the built name carries no gate ID suffix.
        /// </summary>
        private void InitializeSignalPolarity(out ChoiceProperty<GateSignalPolarity> signalPolarity)
        {
            string temp = "SignalPolarity";
            signalPolarity =
                PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<GateSignalPolarity>(DiagnosticSingleton.HandlePropertyLogging, "InitializeSignalPolarity")
                    .SetSourceValue(_gate.SignalPolarity)
                    .SetReadOnly(GetSignalPolarityReadOnly())
                    .SetColor(_gateColor)
                    .BuildResult(temp);
            signalPolarity.UpdateDebugInformation(GetType().FullName,
                "InitializeSignalPolarity");
        }

        /// <summary>
        /// Always true, so signal polarity is never editable through this gate, whatever its
        /// enabled state.
        /// </summary>
        private bool GetSignalPolarityReadOnly()
        {
            return true;
        }

        /// <summary>
        /// The choice reads and writes the local _configurationType instead of the business value,
        /// so a change goes through SetConfigurationType and reprograms the window. Every enum
        /// member is offered.
        /// </summary>
        private void InitializeConfigurationType(out ChoiceProperty<GateConfigurationType> configurationType, out ObservableValue<bool> configurationTypeExternalReadOnly)
        {
            configurationTypeExternalReadOnly = new ObservableValueBuilder<bool>("ConfigurationType")
                .SetReadOnly(true)
                .SetValue(GetConfigurationTypeReadOnly, false)
                .BuildResult("ConfigurationType");

            // A change to the business read-only state only triggers a re-evaluation of the
            // computed external read-only flag.
            _gate.ConfigurationType.ReadOnlyChanged += OnConfigurationTypeReadOnlyChanged;
            _configurationType = ModelEnumsConverter.GateConfigurationTypeConverter[_gate.ConfigurationType.Value];
            var choiceValue =
                ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<GateConfigurationType>(DiagnosticSingleton.HandlePropertyLogging, "InitializeConfigurationType")
                    .SetValue(() => _configurationType, SetConfigurationType)
                    .SetAvailableItemsLocal(Enum.GetValues(typeof(GateConfigurationType)).Cast<GateConfigurationType>())
                    .BuildResult();
            string temp = "ConfigurationType";
            configurationType = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<GateConfigurationType>(DiagnosticSingleton.HandlePropertyLogging, "InitializeConfigurationType")
                .SetSourceValue(choiceValue)
                .SetReadOnly(!IsEnabled.Value)
                .SetExternalReadOnly(configurationTypeExternalReadOnly)
                .SetColor(_gateColor)
                .BuildResult(temp + "_Gate" + ID);
            configurationType.UpdateDebugInformation(GetType().FullName, "InitializeConfigurationType");
        }

        /// <summary>
        /// Conversion between business synchronization sources and model types is delegated to the
        /// static helpers of the synchronizer source updater; the decorator's action writes and
        /// replays.
        /// </summary>
        private void InitializeSynchronizationType(out ConvertibleChoiceProperty<BusinessCore.SynchronizationSource, GateSynchronizationType> synchronizationType, out SetterActionChoicePropertyDecorator<GateSynchronizationType> synchronizationTypeDecorator, out ObservableValue<bool> synchronizationTypeExternalReadOnly)
        {
            synchronizationTypeExternalReadOnly = new ObservableValueBuilder<bool>("InitializeSynchronizationType")
                                                        .SetReadOnly(true)
                                                        .SetValue(GetSynchronizationTypeReadOnlyStatus, false)
                                                        .BuildResult();

            IConverter<GateSynchronizationType, BusinessCore.SynchronizationSource> converter = new DelegatedConverter<GateSynchronizationType, BusinessCore.SynchronizationSource>(GateSynchronizerSourceUpdater.SynchronizationSourceToType, GateSynchronizerSourceUpdater.SynchronizationTypeToSource);

            string temp = "SynchronizationType";
            synchronizationType = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<BusinessCore.SynchronizationSource, GateSynchronizationType>(null, "InitializeSynchronizationType")
                .SetSourceValue(_gate.SynchronizationSource)
                .SetConverter(converter)
                .SetExternalReadOnly(synchronizationTypeExternalReadOnly)
                .SetColor(_gateColor)
                .BuildResult(temp + "_Gate" + ID);
            synchronizationType.UpdateDebugInformation(GetType().FullName, "InitializeSynchronizationType");

            synchronizationTypeDecorator = new SetterActionChoicePropertyDecorator<GateSynchronizationType>(synchronizationType, SetSynchronizationTypeAndPlaySoftProcess);
        }

        private bool GetSynchronizationTypeReadOnlyStatus()
        {
            // Example: with only one available source the choice is read-only even when enabled
            // and unlocked, because more than one value is needed for a real choice.
            return !IsEnabled.Value || _isSynchronizationTypeReadOnly || !(_synchronizationTypeProperty.AvailableValues.Count > 1);
        }

        private void SetSynchronizationTypeAndPlaySoftProcess(GateSynchronizationType synchronizationType)
        {
            SetSynchronizationType(synchronizationType);
            _playbackCommandManager.PlayAllWithSoftProcessing(true);
        }

        /// <summary>
        /// None is stored as a main bang source; every other type goes through the updater's
        /// type-to-source mapping. Subscribers are notified after the business write.
        /// </summary>
        private void SetSynchronizationType(GateSynchronizationType synchronizationType)
        {
            _gate.SynchronizationSource.Value = synchronizationType == GateSynchronizationType.None ? BusinessCore.SynchronizationSource.CreateMainBang() : GateSynchronizerSourceUpdater.SynchronizationTypeToSource(synchronizationType);

            if(SynchronizationTypeChanged != null)
            {
                SynchronizationTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Purely local flag, starting false and not tied to the business gate.
        /// </summary>
        private static ValueProperty<bool> InitializeIsEditing()
        {
            return PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(null, "InitializeIsEditing")
                .SetSourceValue(ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(null, "InitializeIsEditing")
                    .SetValue(false)
                    .SetReadOnly(false)
                    .BuildResult(null))
                .SetReadOnly(false)
                .BuildResult(null);
        }

        /// <summary>
        /// The source side always matches the business storage of StartInDepth with no path
        /// correction and linear angle; the target side follows the group settings and the current
        /// configuration. Velocity and angle are captured by value here.
        /// </summary>
        private void InitializeUltrasoundUnitConverter(
            out UltrasoundUnitConverter<double> ultrasoundUnitConverter,
            UltrasoundCorrectionType groupUltrasoundCorrection, UltrasoundUnitType groupUltrasoundUnit)
        {
            PathCorrectionType sourcePathCorrection = PathCorrectionType.None;
            AngleCorrectionType sourceAngleCorrection = AngleCorrectionType.Linear;
            UnitType sourceUnit = _gate.CscanWindow.StartInDepth.Unit;

            PathCorrectionType targetPathCorrection = GetPathCorrection(groupUltrasoundCorrection);
            AngleCorrectionType targetAngleCorrection = GetAngleCorrection();
            UnitType targetUnit = GetGateUnitType(groupUltrasoundUnit);

            var velocity = GetCurrentVelocity();

            ultrasoundUnitConverter = new UltrasoundUnitConverter<double>(sourceUnit,
                sourcePathCorrection, sourceAngleCorrection, targetUnit,
                targetPathCorrection, targetAngleCorrection, velocity.Value, velocity.Unit, _refractedAngle.Value, _refractedAngle.Unit);
        }

        /// <summary>
        /// Falls back to the first listed wave type when the current one has no velocity entry;
        /// First throws if the dictionary is empty.
        /// </summary>
        private INumericProperty<double> GetCurrentVelocity()
        {
            WaveType waveType = _velocity.WaveType.Value;
            IObservableReadOnlyDictionary<WaveType, IWaveTypeVelocity> waveTypeVelocities = _velocity.WaveTypeVelocities;

            if(!waveTypeVelocities.Keys.Contains(waveType))
            {
                waveType = waveTypeVelocities.Keys.First();
            }

            var velocity = waveTypeVelocities[waveType].TotalVelocity;
            return velocity;
        }

        /// <summary>
        /// Notifications for other members are ignored; only a change of the wave type value
        /// refreshes the velocity and its unit in the converter.
        /// </summary>
        private void OnWaveTypeChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if(propertyChangedEventArgs.PropertyName != "Value")
            {
                return;
            }

            var velocity = GetCurrentVelocity();
            _ultrasoundUnitConverter.Velocity = velocity.Value;
            _ultrasoundUnitConverter.VelocityUnit = velocity.Unit;
        }

        /// <summary>
        /// Start and width are read in display units before the angle correction changes, then
        /// written back, so the same displayed values are reprogrammed in the new business
        /// representation.
        /// </summary>
        private void SetConfigurationType(GateConfigurationType configurationType)
        {
            double tempStart = Start.Value;
            double tempRange = Width.Value;

            _configurationType = configurationType;
            _ultrasoundUnitConverter.TargetAngleCorrection = GetAngleCorrection();
            RaiseUpdateGateCycleHandler();
            SetCscanWindow(tempStart, tempRange);
        }

        /// <summary>
        /// The current range is passed along because the business window takes both values in one
        /// call; SetRange does the same with the current start.
        /// </summary>
        private void SetStart(double start)
        {
            SetCscanWindow(start, _rangeProperty.Value);
        }

        private void SetRange(double range)
        {
            SetCscanWindow(_startProperty.Value, range);
        }

        /// <summary>
        /// Same mapping as OnGroupUltrasoundUnitTypeChanged, used once to build the converter.
        /// </summary>
        private static UnitType GetGateUnitType(UltrasoundUnitType groupUltrasoundUnit)
        {
            if(groupUltrasoundUnit == UltrasoundUnitType.Time)
            {
                return UnitType.Nanosecond;
            }
            else
            {
                return Tool.Units.Instance.DistanceUnitType.Value;
            }
        }

        private static PathCorrectionType GetPathCorrection(UltrasoundCorrectionType groupUltrasoundCorrection)
        {
            if(groupUltrasoundCorrection == UltrasoundCorrectionType.WaveTravelDistanceCorrectionApplied)
            {
                return PathCorrectionType.EntryPointCorrection;
            }
            else
            {
                return PathCorrectionType.None;
            }
        }

        /// <summary>
        /// Linear maps to linear angle correction; every other configuration maps to helical.
        /// </summary>
        private AngleCorrectionType GetAngleCorrection()
        {
            if(_configurationType == GateConfigurationType.Linear)
            {
                return AngleCorrectionType.Linear;
            }
            else
            {
                return AngleCorrectionType.Helical;
            }
        }

        /// <summary>
        /// Describes how the business window is programmed: linear gates in millimetres of depth
        /// without path correction, others in the Full unit with entry point correction and helical
        /// angle, matching the SetInTime branch of SetCscanWindow.
        /// </summary>
        private void GetBusinessProgrammationInfos(out UnitType unit, out PathCorrectionType pathCorrection,
            out AngleCorrectionType angleCorrection)
        {
            if(_configurationType == GateConfigurationType.Linear)
            {
                unit = UnitType.Millimeter;
                pathCorrection = PathCorrectionType.None;
                angleCorrection = AngleCorrectionType.Linear;
            }
            else
            {
                unit = UnitType.Full;
                pathCorrection = PathCorrectionType.EntryPointCorrection;
                angleCorrection = AngleCorrectionType.Helical;
            }
        }

        /// <summary>
        /// Converts from the display representation held by the converter to the business one with
        /// a single factor, so this relies on the conversion being linear. Example: factor 2.5 with
        /// start 4 and range 3 gives 10 and 7.5.
        /// </summary>
        public void SetCscanWindow(double start, double range)
        {
            UnitType businessUnit;
            PathCorrectionType businessPathCorrection;
            AngleCorrectionType businessAngleCorrection;
            GetBusinessProgrammationInfos(out businessUnit, out businessPathCorrection, out businessAngleCorrection);

            double factor = ConversionUtils.GetConversionFactor<double>(_ultrasoundUnitConverter.TargetUnit,
                _ultrasoundUnitConverter.TargetPathCorrection,
                _ultrasoundUnitConverter.TargetAngleCorrection,
                businessUnit, businessPathCorrection, businessAngleCorrection, _ultrasoundUnitConverter.Velocity,
                _ultrasoundUnitConverter.VelocityUnit, _ultrasoundUnitConverter.Angle,
                _ultrasoundUnitConverter.AngleUnit);
            var doubleStart = start * factor;
            var doubleRange = range * factor;

            if(_configurationType == GateConfigurationType.Linear)
            {
                _gate.CscanWindow.SetInDepth(doubleStart, doubleRange);
            }
            else
            {
                // The casts truncate toward zero, so 7.5 becomes 7; fractions of the Full unit are
                // dropped.
                _gate.CscanWindow.SetInTime((long)doubleStart, (long)(doubleRange));
            }

            // Replays with soft processing for this gate only.
            _playbackCommandManager.PlayAllWithSoftProcessing(false, (ushort)_gate.ID);
        }

        private Color GetGateColor()
        {
            return GateUtils.GetGateColor(ID);
        }

        /// <summary>
        /// Notifications caused by this gate's own threshold write are skipped; others refresh the
        /// scaled value or the read-only flag depending on which business member changed.
        /// </summary>
        private void OnBusinessThresholdPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(_settingThreshold)
            {
                return;
            }

            if(e.PropertyName == "Value")
            {
                _thresholdScaledWithPercentageMode.NotifyValuePropertyChanged();
            }
            else if(e.PropertyName == "IsReadOnly")
            {
                _thresholdExternalReadOnly.NotifyValuePropertyChanged();
            }
        }

        private void OnConfigurationTypeReadOnlyChanged(object sender, EventArgs e)
        {
            _configurationTypeExternalReadOnly.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Only value changes count: the synchronizer refreshes the available sources, which may
        /// depend on this gate's event type.
        /// </summary>
        private void OnEventTypePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if("Value" == e.PropertyName)
            {
                _gateSynchronizerSourceUpdater.UpdateAvailableSynchronizationSource((GateID)(int)ID);
                RaiseSynchronizationTypeChangedWhenGateIEventTypeChangesToPeak();
            }
        }

        /// <summary>
        /// Only gate 0 switching to peak raises SynchronizationTypeChanged; other gates and event
        /// types raise nothing.
        /// </summary>
        private void RaiseSynchronizationTypeChangedWhenGateIEventTypeChangesToPeak()
        {
            if(ID == 0 && _gate.EventType.Value == BusinessCore.GateEventType.Peak)
            {
                if(SynchronizationTypeChanged != null)
                {
                    SynchronizationTypeChanged(this, EventArgs.Empty);
                }
            }
        }

        public override string ToString()
        {
            // Example: gate 3 formats as "GateId=3".
            return String.Format("GateId={0}", ID);
        }
    }
}
