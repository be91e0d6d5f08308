/*
 * Exposes the gain, reference amplitude, rectification and reference-gain settings of one
 * acquisition group as model properties, bound either to a phased-array/conventional business
 * group or to a total-focusing-method business group. Gain writes go through SetBusinessGain,
 * which replays playback with soft processing and can recompute a calibrated DGS curve. The
 * reference amplitude is shown through a wrapper whose value and bounds are converted with
 * PercentageMode on every read, and whose writes are converted back before reaching the business
 * value. SwapBusinessGroup rebinds every property to a new group: it unregisters the old handlers
 * first and registers new ones only for phased-array/conventional groups. DGS sizing pins the
 * reference amplitude to 80 and makes it read-only.
 */
namespace Minoza.Model.UltrasoundTechnology
{
    using System;
    using System.Linq;
    using BaseUtil.Net.Math;
    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Utilities;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Presentation;
    using BaseUtil.Net.Value.Presentation.Builder;
    using Minoza.BusinessCore;
    using Minoza.BusinessCore.Calibration;
    using Minoza.BusinessCore.Calibration.Dgs;
    using Minoza.Model.Diagnostic;
    using Minoza.Model.Playback;
    using Minoza.Model.Reading;
    using Minoza.Model.Tool;
    using Minoza.Model.Tool.Converter;
    using Minoza.Model.UltrasoundTechnology.Calibration.DGS;
    using Minoza.Model.UltrasoundTechnology.Sizing;
    using Minoza.Model.UltrasoundTechnology.SingleElement;
    using InspectionTechnique = Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique;

    internal sealed class AmplitudeSettings : IInternalAmplitudeSettings
    {
        /// <summary>
        /// Only one of this field and _businessTfmGroup is non-null once construction or a swap
        /// finishes; most checks use its null state to tell the two modes apart.
        /// </summary>
        private IPhasedArrayConventionalContextGroup _businessPaUtGroup;
        private ITotalFocusingMethodContextGroup _businessTfmGroup;
        /// <summary>
        /// Business value behind the reference amplitude wrapper; handlers are attached to it only
        /// in phased-array/conventional mode, and it is cleared whenever the group is unregistered.
        /// </summary>
        private IBoundedValue<double> _businessReferenceAmplitude;
        /// <summary>
        /// Wrapper whose value and bounds are computed from _businessReferenceAmplitude through
        /// PercentageMode on each read; null in total-focusing-method mode.
        /// </summary>
        private BoundedValue<double> _localReferenceAmplitude;
        /// <summary>
        /// Fixed placeholder (range 0 to 1 percent, value 0) that the reference amplitude property
        /// shows when no business reference amplitude exists.
        /// </summary>
        private BoundedValue<double> _nullReferenceAmplitude;
        private double _percentageMode;
        /// <summary>
        /// Set only while SetAmplitudeReference writes the business value, so
        /// OnBusinessReferenceAmplitudeChanged ignores the echo of that write.
        /// </summary>
        private bool _settingReferenceAmplitude;
        private NumericProperty<double> _totalGain;
        /// <summary>
        /// Read-only source behind CanAutoAdjustGainToReferenceAmplitude; it is changed only
        /// through SetValue from inside this class.
        /// </summary>
        private ObservableValue<bool> _canAutoAdjustGainValue;
        private ValueProperty<bool> _canAutoAdjustGainToReferenceAmplitude;
        private NumericProperty<double> _softGain;
        private NumericProperty<double> _referenceGain;
        private ValueProperty<bool> _hasAReferenceGain;
        private NumericProperty<double> _adjustmentGain;
        private ConvertibleChoiceProperty<BusinessCore.RectificationType, RectificationType> _rectificationType;
        private readonly IPlaybackCommandManager _playbackCommandManager;
        private IBoundedValue<double> _businessTotalGain;
        private IBoundedValue<double> _businessAdjustmentGain;
        /// <summary>
        /// Starts false, so auto-adjust stays unavailable until UpdateGateAEnabledState reports
        /// gate A as enabled.
        /// </summary>
        private bool _isGateAEnabled;
        /// <summary>
        /// Null for the first and third constructors, which makes AdjustDgsCurve return without
        /// doing anything.
        /// </summary>
        private readonly IInternalGroup _group;
        private readonly ICalibrationService _calibrationService;

        /// <summary>
        /// Scales a percentage to a fraction, e.g. PercentageMode 100 gives a factor of 1.
        /// </summary>
        private const double Hundredth = 0.01;

        /// <summary>
        /// Must be set before SetToReferenceAmplitude is called, which throws when it is null.
        /// </summary>
        public ICScanDataAccessor CScanDataAccessor { get; set; }

        internal NumericProperty<double> ReferenceAmplitudeProperty { get; private set; }

        /// <summary>
        /// Percentage scale used to convert between business reference amplitudes and displayed
        /// ones.
        /// </summary>
        internal double PercentageMode
        {
            get
            {
                return _percentageMode;
            }
            set
            {
                // The setter runs in every constructor before _localReferenceAmplitude exists,
                // hence the null-conditional notification; afterwards it makes the wrapper's
                // bindings re-read their converted value.
                _percentageMode = value;
                _localReferenceAmplitude?.NotifyValuePropertyChanged();
            }
        }

        public IValueProperty<bool> CanAutoAdjustGainToReferenceAmplitude => _canAutoAdjustGainToReferenceAmplitude;

        public INumericProperty<double> TotalGain => _totalGain;

        public INumericProperty<double> SoftGain => _softGain;

        public IChoiceProperty<RectificationType> RectificationType => _rectificationType;

        public INumericProperty<double> ReferenceAmplitude => ReferenceAmplitudeProperty;

        public INumericProperty<double> ReferenceGain => _referenceGain;

        public IValueProperty<bool> IsReferenceGainActivated => _hasAReferenceGain;

        public INumericProperty<double> AdjustmentGain => _adjustmentGain;

        /// <summary>
        /// Phased-array/conventional mode without a model group or calibration service, so gain
        /// changes never touch the DGS curve.
        /// </summary>
        internal AmplitudeSettings(IPhasedArrayConventionalContextGroup businessContextGroup, double percentageMode, ICScanDataAccessor cScanDataAccessor, IPlaybackCommandManager playbackCommandManager)
        {
            _calibrationService = null;
            PercentageMode = percentageMode;
            _businessPaUtGroup = businessContextGroup;
            // _businessPaUtGroup is assigned first because Initialize reads it: soft gain is
            // editable only when it is non-null.
            Initialize(businessContextGroup);
            InitializeReferenceAmplitude(businessContextGroup.ReferenceAmplitude);
            CScanDataAccessor = cScanDataAccessor;
            _group = null;
            // Registration needs _businessReferenceAmplitude, which InitializeReferenceAmplitude
            // has just set.
            RegisterBusinessUtPaGroup();
            _playbackCommandManager = playbackCommandManager;
        }

        internal AmplitudeSettings(IPhasedArrayConventionalContextGroup businessContextGroup, double percentageMode, ICScanDataAccessor cScanDataAccessor, IPlaybackCommandManager playbackCommandManager, IInternalGroup modelGroup, ICalibrationService calibrationService)
        {
            _calibrationService = calibrationService;
            PercentageMode = percentageMode;
            _businessPaUtGroup = businessContextGroup;
            // Unlike the first constructor, this one also passes the percentage mode to the
            // business group as a factor, e.g. PercentageMode 80 gives 0.8.
            _businessPaUtGroup.SetReferenceAmplitudeFactor(PercentageMode / 100);
            Initialize(businessContextGroup);
            InitializeReferenceAmplitude(businessContextGroup.ReferenceAmplitude);
            CScanDataAccessor = cScanDataAccessor;
            _group = modelGroup;
            RegisterBusinessUtPaGroup();
            _playbackCommandManager = playbackCommandManager;
        }

        /// <summary>
        /// Total-focusing-method mode: there is no business reference amplitude, so the property
        /// shows the placeholder, and no business event handlers are registered.
        /// </summary>
        internal AmplitudeSettings(ITotalFocusingMethodContextGroup totalFocusingMethodGroup, double percentageMode, IPlaybackCommandManager playbackCommandManager)
        {
            PercentageMode = percentageMode;
            // _businessPaUtGroup is still null here, so soft gain is built read-only and
            // auto-adjust starts unavailable.
            Initialize(totalFocusingMethodGroup);
            _businessTfmGroup = totalFocusingMethodGroup;
            _nullReferenceAmplitude =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>()
                                .SetFullBoundary(0, 1)
                                .SetValue(0)
                                .SetUnitType(UnitType.Percent)
                                .BuildResult();
            CreateReferenceAmplitudeProperty();
            ReferenceAmplitudeProperty.BoundedValue = _nullReferenceAmplitude;
            _playbackCommandManager = playbackCommandManager;
            _calibrationService = null;
        }

        public void Dispose()
        {
            // Detaches business event handlers before the properties bound to business values are
            // disposed.
            UnregisterBusinessPaUtGroup();
            _canAutoAdjustGainToReferenceAmplitude?.Dispose();
            _referenceGain?.Dispose();
            _hasAReferenceGain?.Dispose();
            _rectificationType?.Dispose();
            ReferenceAmplitudeProperty?.Dispose();
            _localReferenceAmplitude?.Dispose();
            _nullReferenceAmplitude?.Dispose();
            _totalGain?.Dispose();
            _adjustmentGain?.Dispose();
        }

        /// <summary>
        /// previousValue is written back through the converter using the current PercentageMode, so
        /// the business value is recomputed while the displayed level stays at previousValue.
        /// </summary>
        public void AdjustAmplitudeReferenceToPercentageMode(double previousValue)
        {
            SetAmplitudeReference(previousValue);
        }

        private void Initialize(IContextGroup businessGroup)
        {
            // Order matters: InitializeAutoSetToReferenceAsUnavailable and InitializeGains read
            // _businessPaUtGroup, which each constructor that has one assigns beforehand.
            InitializeRectificationType(businessGroup.RectificationType);
            InitializeAutoSetToReferenceAsUnavailable();
            InitializeGains(businessGroup.GroupGain, businessGroup);
            InitializeReferenceGain(businessGroup.GroupGain.ReferenceGain);
            InitializeReferenceGainActivated(businessGroup.GroupGain.HasAReferenceGain);
        }

        /// <summary>
        /// Must be matched by UnregisterBusinessPaUtGroup before the group or reference amplitude
        /// is replaced, or handlers remain attached to the old objects.
        /// </summary>
        private void RegisterBusinessUtPaGroup()
        {
            RegisterBusinessReferenceAmplitude();
            _businessPaUtGroup.InspectionTechnique.ValueChanged += OnBusinessInspectionTechniqueValueChanged;
            _businessPaUtGroup.RectificationType.ReadOnlyChanged += OnBusinessRectificationTypeReadOnlyChanged;
            _businessPaUtGroup.Sizing.SizingType.PropertyChanged += OnBusinessSizingTypeChanged;
            _businessPaUtGroup.CalibrationState.DistanceGainSizingCalibrated.ValueChanged += OnDistanceGainSizingCalibratedValueChanged;
            _businessPaUtGroup.CalibrationState.DistanceAttenuationCorrectionCalibrated.ValueChanged += OnDistanceAttenuationCorrectionCalibratedValueChanged;
        }

        private void UnregisterBusinessPaUtGroup()
        {
            UnregisterBusinessReferenceAmplitude();
            _businessReferenceAmplitude = null;
            // In total-focusing-method mode nothing but the reference amplitude could have been
            // registered, so there is nothing more to detach.
            if (_businessPaUtGroup == null)
            {
                return;
            }

            _businessPaUtGroup.InspectionTechnique.ValueChanged -= OnBusinessInspectionTechniqueValueChanged;
            _businessPaUtGroup.RectificationType.ReadOnlyChanged -= OnBusinessRectificationTypeReadOnlyChanged;
            _businessPaUtGroup.Sizing.SizingType.PropertyChanged -= OnBusinessSizingTypeChanged;
            _businessPaUtGroup.CalibrationState.DistanceGainSizingCalibrated.ValueChanged -= OnDistanceGainSizingCalibratedValueChanged;
            _businessPaUtGroup.CalibrationState.DistanceAttenuationCorrectionCalibrated.ValueChanged -= OnDistanceAttenuationCorrectionCalibratedValueChanged;
        }

        /// <summary>
        /// Both calibration flags feed IsHasReferenceGainReadonly, so a change to either
        /// re-evaluates whether the reference-gain switch is locked.
        /// </summary>
        private void OnDistanceGainSizingCalibratedValueChanged(object sender, EventArgs e)
        {
            UpdateHasAReferenceGainReadonly();
        }

        private void OnDistanceAttenuationCorrectionCalibratedValueChanged(object sender, EventArgs e)
        {
            UpdateHasAReferenceGainReadonly();
        }

        /// <summary>
        /// Runs one adjustment, and in analysis state repeats it while the reading stays at or
        /// beyond 0 or 100, for at most ten passes in total.
        /// </summary>
        public void SetToReferenceAmplitude()
        {
            if (!CanAutoAdjustGainToReferenceAmplitude.Value)
            {
                throw new InvalidOperationException("Cannot set to reference as service is unavailable.");
            }

            if (CScanDataAccessor == null)
            {
                throw new InvalidOperationException(nameof(CScanDataAccessor));
            }

            var isAmplitudeUnknown = SetToReferenceAmplitudeOneTime();
            int repeatCount = 1;

            // Outside analysis state only the single pass above is made.
            if (!StateMachineAccessor.Instance.IsInAnalysisState.Value)
            {
                return;
            }

            // repeatCount starts at 1 and the loop stops after it reaches 10, so at most nine
            // extra passes run.
            while (isAmplitudeUnknown && repeatCount <= 9)
            {
                isAmplitudeUnknown = SetToReferenceAmplitudeOneTime();
                repeatCount++;
            }
        }

        /// <summary>
        /// Moves the total gain so the current C-scan amplitude lands on the reference amplitude;
        /// returns true when the reading was at or beyond either limit, where the true amplitude is
        /// unknown and another pass is needed.
        /// </summary>
        private bool SetToReferenceAmplitudeOneTime()
        {
            var currentCScanData = CScanDataAccessor.GetCScanSample(new BusinessCore.Pipeline.CScanDataIdentifier((uint)ReadingType.AmplitudePercent));

            // Any status other than Ok, Low or High leaves the gain unchanged and ends the retry
            // loop by returning false.
            if (currentCScanData.Status != ReadingStatus.Ok && currentCScanData.Status != ReadingStatus.Low && currentCScanData.Status != ReadingStatus.High)
            {
                return false;
            }

            // Example: reading 50 with PercentageMode 100 gives 50 * 100 * 0.01 = 50.
            var currentAmplitude = currentCScanData.Value * PercentageMode * Hundredth;
            // Shadow technique uses the magnitude of the amplitude; other techniques use the
            // signed value.
            var correspondingAmplitude = _businessPaUtGroup.InspectionTechnique.Value == InspectionTechnique.Shadow
                                             ? Math.Abs(currentAmplitude)
                                             : currentAmplitude;

            // Replaces zero with 1 so the ratio below stays finite.
            if (correspondingAmplitude == 0)
            {
                correspondingAmplitude = 1;
            }

            var percentageLevelReferenceAmplitude = ReferenceAmplitude.Value;
            // Gain delta in dB is 20 * log10(reference / current); e.g. reference 80 and current
            // 40 add about 6.02 dB to the total gain.
            var gain = TotalGain.Value + 20 * Math.Log10(percentageLevelReferenceAmplitude / correspondingAmplitude);
            TotalGain.Value = gain;
            // The check uses the raw reading, before PercentageMode scaling.
            return currentCScanData.Value <= 0 || currentCScanData.Value >= 100;
        }

        /// <summary>
        /// True only with a phased-array/conventional group and gate A enabled;
        /// total-focusing-method groups never allow auto-adjust.
        /// </summary>
        private bool CanApplyAutoAmplitude()
        {
            return _businessPaUtGroup != null && _isGateAEnabled;
        }

        public void UpdateGateAEnabledState(bool isEnabled)
        {
            _isGateAEnabled = isEnabled;
            _canAutoAdjustGainValue.SetValue(CanApplyAutoAmplitude());
        }

        /// <summary>
        /// The initial value is normally false, because _isGateAEnabled has not been set yet.
        /// </summary>
        private void InitializeAutoSetToReferenceAsUnavailable()
        {
            var diagnosticDelegate = DiagnosticSingleton.HandlePropertyLogging;
            _canAutoAdjustGainValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(diagnosticDelegate)
                .SetReadOnly(true)
                .SetValue(CanApplyAutoAmplitude())
                .BuildResult("CanAutoAdjustGainToReferenceAmplitude_Value");
            _canAutoAdjustGainToReferenceAmplitude = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(diagnosticDelegate)
                .SetSourceValue(_canAutoAdjustGainValue)
                .BuildResult("CanAutoAdjustGainToReferenceAmplitude_Property");
        }

        /// <summary>
        /// Builds the placeholder first so CreateReferenceAmplitudeProperty can fall back to it if
        /// needed.
        /// </summary>
        private void InitializeReferenceAmplitude(IBoundedValue<double> businessReferenceAmplitude)
        {
            _nullReferenceAmplitude =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>()
                                .SetFullBoundary(0, 1)
                                .SetValue(0)
                                .SetUnitType(UnitType.Percent)
                                .BuildResult();
            UpdateLocalReferenceAmplitude(businessReferenceAmplitude);
            CreateReferenceAmplitudeProperty();
        }

        /// <summary>
        /// Also rebuilds the wrapper for a new business value; the caller must repoint
        /// ReferenceAmplitudeProperty and dispose any old wrapper itself.
        /// </summary>
        private void UpdateLocalReferenceAmplitude(IBoundedValue<double> businessReferenceAmplitude)
        {
            _businessReferenceAmplitude = businessReferenceAmplitude;
            var diagnosticDelegate = DiagnosticSingleton.HandlePropertyLogging;
            ValueBuilderPool valueBuilderPoolInstance = ValueBuilderPool.Instance;
            // Under DGS sizing the business value is forced to 80 before the wrapper is built;
            // SetAmplitudeReference relies on _businessReferenceAmplitude, assigned just above.
            if (IsSizingTypeDgs())
            {
                SetAmplitudeReference(80);
            }

            // The value getter and bounds are converted through the current PercentageMode on
            // every read, while the setter routes through SetAmplitudeReference, which converts
            // back and guards against re-entry.
            _localReferenceAmplitude =
                valueBuilderPoolInstance.GetBoundedValueBuilderInstance<double>(diagnosticDelegate)
                                        .SetValue(
                                            () => new PercentageModeUnitConverter(() => PercentageMode).Convert(businessReferenceAmplitude.Value),
                                            SetAmplitudeReference
                                            )
                                            .SetDelegatedBoundary(
                                                () => new PercentageModeUnitConverter(() => PercentageMode).Convert(businessReferenceAmplitude.Minimum),
                                                () => new PercentageModeUnitConverter(() => PercentageMode).Convert(businessReferenceAmplitude.Maximum))
                                        .SetDelegatedResolution(() => businessReferenceAmplitude.Resolution, resolution => { throw new NotSupportedException("Cannot change resolution from this wrapper."); })
                                        .SetUnitType(businessReferenceAmplitude.Unit)
                                        .SetReadOnly(IsBusinessReferenceAmplitudeReadOnly() || IsSizingTypeDgs())
                                        .BuildResult("ReferenceAmplitude_OverridenValue");
        }

        /// <summary>
        /// Converts between the business rectification enum and the model enum of the same name.
        /// </summary>
        private void InitializeRectificationType(IChoiceValue<BusinessCore.RectificationType> businessRectificationType)
        {
            _rectificationType = PropertyBuilderPool.Instance
                                                    .GetConvertibleChoicePropertyBuilderInstance<BusinessCore.RectificationType, RectificationType>
                                                        (DiagnosticSingleton.HandlePropertyLogging)
                                                    .SetSourceValue(businessRectificationType)
                                                    .SetReadonly(IsRectificationTypeReadOnly())
                                                    .SetConverter(ModelEnumsConverter.RectificationTypeConverter)
                                                    .BuildResult("RectificationType_Property");
            _rectificationType.UpdateDebugInformation(GetType().FullName, "InitializeRectificationType");
        }

        /// <summary>
        /// One builder is reused for all three gains through Reset, and they share the same
        /// increment steps of 0.1, 0.5, 1, 2 and 6 dB.
        /// </summary>
        private void InitializeGains(IGroupGain businessGroupGain, IContextGroup group)
        {
            var action = DiagnosticSingleton.HandlePropertyLogging;
            NumericPropertyBuilder<double> numericPropertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(action);
            var predefineStrategy = new PredefinedStrategy<double>(new double[] { 0.1, 0.5, 1, 2, 6 }, numericPropertyBuilder.NotificationLock);

            _businessTotalGain = businessGroupGain.TotalGain;
            // Writes go through SetTotalGain instead of directly to the business value, so
            // playback and the DGS curve follow gain changes.
            _totalGain = numericPropertyBuilder.SetSourceValue(_businessTotalGain)
                                               .SetDelegatedSetter(SetTotalGain, false)
                                               .SetUnit(UnitType.Decibel)
                                               .SetIncrementPreDefined(predefineStrategy)
                                               .SetDecimalDigits(1)
                                               .SetReadonly(false)
                                               .BuildResult("TotalGain");
            _totalGain.UpdateDebugInformation(GetType().FullName, "InitializeGains");
            // Total and adjustment gain set their increment choice to 1; soft gain keeps the
            // builder default.
            _totalGain.IncrementsChoice.Value = 1;

            _businessAdjustmentGain = businessGroupGain.AdjustmentGain;
            _adjustmentGain = numericPropertyBuilder.Reset()
                                                    .SetSourceValue(_businessAdjustmentGain)
                                                    .SetDelegatedSetter(SetAdjustmentGain, false)
                                                    .SetUnit(UnitType.Decibel)
                                                    .SetIncrementPreDefined(predefineStrategy)
                                                    .SetDecimalDigits(1)
                                                    .SetReadonly(false)
                                                    .BuildResult("AdjustmentGain");
            _adjustmentGain.UpdateDebugInformation(GetType().FullName, "InitializeGains");
            _adjustmentGain.IncrementsChoice.Value = 1;

            // Soft gain has no delegated setter, so its writes skip the playback replay and DGS
            // adjustment.
            _softGain = numericPropertyBuilder.Reset()
                                              .SetSourceValue(group.GroupGain.SoftGain)
                                              .SetUnit(UnitType.Decibel)
                                              .SetIncrementPreDefined(predefineStrategy)
                                              .SetReadonly(_businessPaUtGroup == null)
                                              .BuildResult("SoftGain");
            _softGain.UpdateDebugInformation(GetType().FullName, "InitializeGains");
        }

        /// <summary>
        /// The business value is read from the field at call time, so after a swap writes reach the
        /// new group.
        /// </summary>
        private void SetTotalGain(double value)
        {
            SetBusinessGain(value, _businessTotalGain);
        }

        private void SetAdjustmentGain(double value)
        {
            SetBusinessGain(value, _businessAdjustmentGain);
        }

        /// <summary>
        /// Recomputes the calibrated DGS curve only when a model group, a calibration service and a
        /// DGS calibration are all present.
        /// </summary>
        private void AdjustDgsCurve(double value)
        {
            if (_group == null || _calibrationService == null || !_group.CalibrationStates.DistanceGainSizingCalibrated.Value)
            {
                return;
            }

            // Uses the DGS info of the first context; First throws if the group has no contexts.
            IDGSContextInfo dgsContextInfo = _group.BusinessPhasedArrayConventionalGroup.Contexts.First().DgsInfo;

            var editor = new LiveDgsEditor(_calibrationService, _group.BusinessPhasedArrayConventionalGroup,
                State.ValidateCancel, null) { GainUpdate = true };

            // The new gain is added to the recorded echo amplitude, e.g. echo amplitude 10 and
            // gain 30 give 40.
            editor.CalculateDgs(dgsContextInfo.EchoPosition, dgsContextInfo.EchoAmplitude + value);
            editor.Dispose();
        }

        /// <summary>
        /// Compares the value read back after the write with the previous one, so a write that the
        /// business value clamps or rounds back to the old value triggers nothing.
        /// </summary>
        private void SetBusinessGain(double value, IObservableValue<double> businessGain)
        {
            var previousGain = businessGain.Value;
            businessGain.Value = value;
            if (!businessGain.Value.Equals(previousGain))
            {
                _playbackCommandManager.PlayAllWithSoftProcessing();
                AdjustDgsCurve(businessGain.Value);
            }
        }

        /// <summary>
        /// Order is required: handlers come off the old group first, the wrapper is rebuilt from
        /// the new reference amplitude, properties are rebound, and only then are handlers attached
        /// to the new group.
        /// </summary>
        internal void SwapBusinessGroup(IPhasedArrayConventionalContextGroup businessGroup)
        {
            if (businessGroup == null)
            {
                throw new ArgumentNullException(nameof(businessGroup));
            }

            UnregisterBusinessPaUtGroup();
            _businessPaUtGroup = businessGroup;
            _businessTfmGroup = null;
            // The gate-A state is kept from before; only the group part of the check changes.
            _canAutoAdjustGainValue.SetValue(CanApplyAutoAmplitude());
            UpdateLocalReferenceAmplitude(businessGroup.ReferenceAmplitude);
            ReferenceAmplitudeProperty.BoundedValue = _localReferenceAmplitude;
            Update(businessGroup);
            RegisterBusinessUtPaGroup();
        }

        /// <summary>
        /// Switches to total-focusing-method mode; no handlers are registered because such groups
        /// have no reference amplitude to follow.
        /// </summary>
        internal void SwapBusinessGroup(ITotalFocusingMethodContextGroup businessGroup)
        {
            if (businessGroup == null)
            {
                throw new ArgumentNullException(nameof(businessGroup));
            }

            UnregisterBusinessPaUtGroup();
            _businessPaUtGroup = null;
            _businessTfmGroup = businessGroup;
            _canAutoAdjustGainValue.SetValue(false);
            // The property is repointed to the placeholder before the wrapper is disposed, so it
            // never refers to a disposed value.
            ReferenceAmplitudeProperty.BoundedValue = _nullReferenceAmplitude;
            _localReferenceAmplitude?.Dispose();
            _localReferenceAmplitude = null;
            Update(businessGroup);
        }

        /// <summary>
        /// Rebinds every exposed property to the new group's values and refreshes the cached
        /// business gains that SetTotalGain and SetAdjustmentGain write to.
        /// </summary>
        private void Update(IContextGroup businessGroup)
        {
            _rectificationType.ChoiceValue = businessGroup.RectificationType;
            _referenceGain.BoundedValue = businessGroup.GroupGain.ReferenceGain;
            _hasAReferenceGain.ObservableValue = businessGroup.GroupGain.HasAReferenceGain;
            _businessAdjustmentGain = businessGroup.GroupGain.AdjustmentGain;
            _adjustmentGain.BoundedValue = _businessAdjustmentGain;
            _businessTotalGain = businessGroup.GroupGain.TotalGain;
            _totalGain.BoundedValue = _businessTotalGain;
            _softGain.BoundedValue = businessGroup.GroupGain.SoftGain;
            // Read-only flags depend on the new group and calibration state, so they are
            // recomputed after rebinding.
            _rectificationType.IsReadOnly = IsRectificationTypeReadOnly();
            UpdateHasAReferenceGainReadonly();
        }

        private void InitializeReferenceGain(IBoundedValue<double> referenceGain)
        {
            var action = DiagnosticSingleton.HandlePropertyLogging;
            NumericPropertyBuilder<double> numericPropertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(action);
            // This builder is separate from the gain builder, and its increment strategy is tied
            // to its own notification lock.
            _referenceGain = numericPropertyBuilder.SetSourceValue(referenceGain)
                                                   .SetUnit(UnitType.Decibel)
                                                   .SetIncrementPreDefined(new PredefinedStrategy<double>(new double[] { 0.1, 0.5, 1, 2, 6 }, numericPropertyBuilder.NotificationLock))
                                                   .SetDecimalDigits(1)
                                                   .BuildResult("ReferenceGain");
            _referenceGain.UpdateDebugInformation(GetType().FullName, "InitializeReferenceGain");
            _referenceGain.IncrementsChoice.Value = 1;
        }

        private void InitializeReferenceGainActivated(IObservableValue<bool> hasAReferenceGain)
        {
            // When the property already exists it is rebound to the new source instead of being
            // rebuilt.
            if (_hasAReferenceGain != null)
            {
                _hasAReferenceGain.ObservableValue = hasAReferenceGain;
                return;
            }

            var action = DiagnosticSingleton.HandlePropertyLogging;
            ValuePropertyBuilder<bool> valuePropertyBuilder = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(action);
            _hasAReferenceGain = valuePropertyBuilder.SetSourceValue(hasAReferenceGain)
                                                     .SetReadOnly(IsHasReferenceGainReadonly())
                                                     .BuildResult("IsReferenceGainActivated");
            _hasAReferenceGain.UpdateDebugInformation(GetType().FullName, "InitializeReferenceGainActivated");
        }

        /// <summary>
        /// Read-only in total-focusing-method mode, when the business value is read-only, or for
        /// phased array with any technique other than Shear; e.g. phased array with Shadow is
        /// read-only, while a non-phased-array Shadow group is editable if the business value
        /// allows it.
        /// </summary>
        public bool IsRectificationTypeReadOnly()
        {
            return _businessPaUtGroup == null
                   || (_businessPaUtGroup.RectificationType.IsReadOnly)
                   || (_businessPaUtGroup.GroupTechnology == BusinessCore.Technology.PhasedArray && _businessPaUtGroup.InspectionTechnique.Value != InspectionTechnique.Shear);
        }

        public void SetIsReferenceGainActivated(bool value)
        {
            _hasAReferenceGain.SetValue(value);
        }

        /// <summary>
        /// Wraps the local reference amplitude when one exists, otherwise the placeholder; steps
        /// are 0.1, 1 and 10 in the value's unit with one decimal digit.
        /// </summary>
        private void CreateReferenceAmplitudeProperty()
        {
            var valueToUse = _localReferenceAmplitude ?? _nullReferenceAmplitude;
            var action = DiagnosticSingleton.HandlePropertyLogging;
            NumericPropertyBuilder<double> numericPropertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(action);
            ReferenceAmplitudeProperty = numericPropertyBuilder.SetSourceValue(valueToUse)
                                                                  .SetUnit(valueToUse.Unit)
                                                                  .AddUnitParameters(valueToUse.Unit, new double[] { 0.1, 1, 10 }, ValueInMillimeter: 1, DecimalDigits: 1)
                                                                  .BuildResult("ReferenceAmplitude_Property");
            ReferenceAmplitudeProperty.UpdateDebugInformation(GetType().FullName, "CreateReferenceAmplitudeProperty");
        }

        private void UnregisterBusinessReferenceAmplitude()
        {
            // Nothing is registered in total-focusing-method mode, and the field is also null
            // after a previous unregister.
            if (_businessReferenceAmplitude == null)
            {
                return;
            }

            _businessReferenceAmplitude.ValueChanged -= OnBusinessReferenceAmplitudeChanged;
            _businessReferenceAmplitude.ReadOnlyChanged -= OnBusinessReferenceAmplitudeReadOnlyChanged;
        }

        /// <summary>
        /// Requires _businessReferenceAmplitude to be set; each call must be paired with
        /// UnregisterBusinessReferenceAmplitude to avoid double subscriptions.
        /// </summary>
        private void RegisterBusinessReferenceAmplitude()
        {
            _businessReferenceAmplitude.ValueChanged += OnBusinessReferenceAmplitudeChanged;
            _businessReferenceAmplitude.ReadOnlyChanged += OnBusinessReferenceAmplitudeReadOnlyChanged;
        }

        private void OnBusinessReferenceAmplitudeReadOnlyChanged(object sender, EventArgs e)
        {
            _localReferenceAmplitude.IsReadOnly = IsBusinessReferenceAmplitudeReadOnly() || IsSizingTypeDgs();
        }

        private void OnBusinessReferenceAmplitudeChanged(object o, EventArgs eventArgs)
        {
            // Skips notifications caused by this class's own write in SetAmplitudeReference.
            if (_settingReferenceAmplitude)
            {
                return;
            }

            // Under DGS sizing a business change that does not convert to exactly 80 (tolerance
            // double.Epsilon) throws instead of being shown.
            if (IsSizingTypeDgs() && Comparison.AreNotEqual(new PercentageModeUnitConverter(() => PercentageMode).Convert(_businessPaUtGroup.ReferenceAmplitude.Value), 80, double.Epsilon))
            {
                throw new InvalidOperationException("DGS sizing mode should fix the Reference Amplitude to 80%");
            }

            _localReferenceAmplitude.NotifyValuePropertyChanged();
        }

        private bool IsBusinessReferenceAmplitudeReadOnly()
        {
            return _businessReferenceAmplitude.IsReadOnly;
        }

        /// <summary>
        /// Checks the phased-array/conventional group first, then the total-focusing-method group;
        /// false when neither is set.
        /// </summary>
        private bool IsSizingTypeDgs()
        {
            if (_businessPaUtGroup != null)
            {
                return _businessPaUtGroup.Sizing.SizingType.Value == SizingType.DGS;
            }

            return _businessTfmGroup != null && _businessTfmGroup.Sizing.SizingType.Value == SizingType.DGS;
        }

        private bool IsCalibratedDac()
        {
            return _businessPaUtGroup != null && _businessPaUtGroup.CalibrationState.DistanceAttenuationCorrectionCalibrated.Value;
        }

        private bool IsCalibratedDgs()
        {
            return _businessPaUtGroup != null && _businessPaUtGroup.CalibrationState.DistanceGainSizingCalibrated.Value;
        }

        private void OnBusinessInspectionTechniqueValueChanged(object sender, EventArgs e)
        {
            _rectificationType.IsReadOnly = IsRectificationTypeReadOnly();
        }

        private void OnBusinessRectificationTypeReadOnlyChanged(object sender, EventArgs e)
        {
            _rectificationType.IsReadOnly = IsRectificationTypeReadOnly();
        }

        private void OnBusinessSizingTypeChanged(object sender, EventArgs e)
        {
            // Switching to DGS forces the reference amplitude to 80; switching away unlocks it
            // again if the business value allows.
            if (IsSizingTypeDgs())
            {
                SetAmplitudeReference(80);
            }

            _localReferenceAmplitude.IsReadOnly = IsBusinessReferenceAmplitudeReadOnly() || IsSizingTypeDgs();
        }

        private bool IsHasReferenceGainReadonly()
        {
            return IsCalibratedDgs() || IsCalibratedDac();
        }

        private void UpdateHasAReferenceGainReadonly()
        {
            _hasAReferenceGain.IsReadOnly = IsHasReferenceGainReadonly();
        }

        /// <summary>
        /// Converts a displayed amplitude back to business units; it does nothing when the business
        /// value is read-only.
        /// </summary>
        private void SetAmplitudeReference(double amplitudeReference)
        {
            var percentConverter = new PercentageModeUnitConverter(() => PercentageMode);
            if (_businessReferenceAmplitude.IsReadOnly)
            {
                return;
            }

            // The flag brackets the write so the resulting ValueChanged event is ignored, and the
            // wrapper is notified once afterwards instead.
            _settingReferenceAmplitude = true;
            _businessReferenceAmplitude.Value = percentConverter.ConvertBack(amplitudeReference);
            _settingReferenceAmplitude = false;
            // Null-conditional because UpdateLocalReferenceAmplitude calls this before the new
            // wrapper is assigned.
            _localReferenceAmplitude?.NotifyValuePropertyChanged();
        }
    }
}
