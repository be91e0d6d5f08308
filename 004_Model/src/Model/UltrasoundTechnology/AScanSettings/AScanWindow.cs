/*
 * Exposes one ultrasound group's A-scan acquisition window (start, range, point quantity, wedge
 * delay, extra range and digitizing figures) as bindable properties over a business context group.
 * Reads come from the bounded values of the context selected by _currentContextId. User writes to
 * Start, Range and PointQuantity go through delegated setters into SetWindow. SetWindow converts
 * them to time with the unit-type settings, programs the business A-scan window, and recomputes
 * the DGS curve when that calibration exists. Handlers on velocity, programming strategy,
 * CanBeSet, inspection technique and scale factor keep the properties in step, and
 * UpdateCurrentContext rebinds them when the active context changes. Dispose removes these
 * subscriptions before disposing properties and the notification lock.
 */
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Calibration.Dgs;
using Minoza.Model.Diagnostic;
using Minoza.Model.Display.Colors;
using Minoza.Model.Probe;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology.Calibration.DGS;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using UltrasoundFoundation;
using UnitType = BaseUtil.Net.Unit.UnitType;
using InspectionTechnique = Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Ultrasound probe reading settings model. Contains the whole ultrasound probe reading settings.
    /// </summary>
    internal sealed class AScanWindow : IInternalAScanWindow
    {
        /// <summary>
        /// Number of decimals shown for the wedge Delay property.
        /// </summary>
        private const int TimeDecimalDigits = 2;
        /// <summary>
        /// Default window that OnInspectionTechniqueChanged programs with a start of 0 when the
        /// technique becomes pulse echo; the time value is passed straight to SetInTime, and the
        /// point quantity is the second constant.
        /// </summary>
        private const int DefaultRangeUtConventionalPulseEchoTenthOfNanos = 339600;
        private const int DefaultPointQuantityUtConventionalPulseEcho = 568;
        /// <summary>
        /// Increment choices per display unit, installed on Start, Range and their programmed twins
        /// by AddStartRangeUnitParameters and ToTofdIncrementsAndUnits. The TOFD time set adds a
        /// 0.1 step so its default increment of 0.1 is one of the choices.
        /// </summary>
        public static readonly double[] TimeIncrements = { 0.01, 1, 5, 10, 50 };
        public static readonly double[] TimeIncrementsTofd = { 0.01, 0.1, 1, 5, 10, 50 };
        public static readonly double[] MetricIncrements = { 0.01, 0.1, 1, 5, 10, 50 };
        public static readonly double[] ImperialIncrements = { 0.001, 0.01, 0.1, 0.5, 1, 5, 10 };

        /// <summary>
        /// These three forward to the unit-type settings with a null-conditional, so they yield
        /// null if the settings are absent.
        /// </summary>
        public IObservableValue<UnitType> UnitType => UltrasoundUnitTypeSettings?.UnitType;
        public IValueProperty<bool> AutomaticPointQuantity => _automaticPointQuantity;
        public INumericProperty<double> Delay => _delay;
        public IChoiceProperty<AscanExtraRangeType> ExtraRange => _extraRange;
        public INumericProperty<int> PointQuantity => _pointQuantity;
        public INumericProperty<double> Range => _range;
        public INumericProperty<double> ProgrammedRange => _programmedRange;
        /// <summary>
        /// Read-only mirror of the business scale factor; its value feeds both
        /// NetDigitizingFrequency and EffectiveDigitizingPeriod.
        /// </summary>
        public IReadOnlyNumericProperty<int> ScaleFactor => _scaleFactor;
        public IReadOnlyNumericProperty<int> EffectiveDigitizingFrequency => _effectiveDigitizingFrequency;
        public IReadOnlyNumericProperty<int> NetDigitizingFrequency => _netDigitizingFrequency;
        public IReadOnlyNumericProperty<int> EffectiveDigitizingPeriod => _effectiveDigitizingPeriod;
        /// <summary>
        /// Throws NullReferenceException when the group has no A-scan synchronization, because
        /// _ascanSynchronization is then null.
        /// </summary>
        public IChoiceProperty<AScanSynchronizationType> SourceSynchronization => _ascanSynchronization.SourceSynchronization;
        public INumericProperty<double> Start => _start;
        public INumericProperty<double> ProgrammedStart => _programmedStart;
        public IChoiceProperty<UltrasoundCorrectionType> UltrasoundCorrectionType => UltrasoundUnitTypeSettings?.UltrasoundCorrectionType;
        public IValueProperty<UltrasoundUnitType> UltrasoundUnitType => UltrasoundUnitTypeSettings?.UltrasoundUnitType;
        public IObservableValue<bool> IsReadOnly => _isReadOnly;
        public double AscanTimeResolution => _businessContextGroup.AscanTimeResolution;
        public IInternalUltrasoundUnitTypeSettings UltrasoundUnitTypeSettings => _ultrasoundUnitTypeSettings;

        /// <summary>
        /// Subscribing or unsubscribing is silently ignored when the group has no A-scan
        /// synchronization, so handlers added then are never called.
        /// </summary>
        public event Action ShowBeamDelaysResetWarning
        {
            add { if (_ascanSynchronization == null) return; _ascanSynchronization.ShowBeamDelaysResetWarning += value; }
            remove { if (_ascanSynchronization == null) return; _ascanSynchronization.ShowBeamDelaysResetWarning -= value; }
        }

        private readonly IPhasedArrayConventionalContextGroup _businessContextGroup;
        private readonly ICalibrationService _calibrationService;
        private readonly UltrasoundUnitTypeSettings _ultrasoundUnitTypeSettings;
        private readonly NumericProperty<double> _delay;
        private readonly ConvertibleChoiceProperty<BusinessCore.AscanExtraRangeType, AscanExtraRangeType> _extraRange;
        private readonly NumericProperty<int> _pointQuantity;
        private readonly NumericProperty<double> _range;
        private readonly NumericProperty<double> _programmedRange;
        private readonly NumericProperty<double> _start;
        private readonly NumericProperty<double> _programmedStart;
        /// <summary>
        /// Holds the computed automatic-point-quantity flag; its getter reads the business
        /// programming strategy, so it must be re-notified whenever that strategy changes.
        /// </summary>
        private readonly ObservableValue<bool> _automaticPointQuantityValue;
        private readonly ValueProperty<bool> _automaticPointQuantity;
        private readonly NumericProperty<int> _scaleFactor;
        private readonly NumericProperty<int> _effectiveDigitizingFrequency;
        private readonly NumericProperty<int> _netDigitizingFrequency;
        private readonly NumericProperty<int> _effectiveDigitizingPeriod;
        /// <summary>
        /// Negation of the business CanBeSet flag, shared with the unit-type settings, the
        /// synchronization and the Start and Range setters so they all lock together.
        /// </summary>
        private readonly ObservableValue<bool> _isReadOnly;

        /// <summary>
        /// Wraps the global property-changed lock; the shared double builder uses it, and
        /// UpdateCurrentContext takes it while rebinding the four window properties.
        /// </summary>
        private readonly NotificationLock _notificationLock;

        private readonly AscanSynchronization _ascanSynchronization;
        private PropertyChangeActionTrigger _conventionalRefractedAngleActionTrigger;
        /// <summary>
        /// Index into _businessContextGroup.Contexts whose A-scan window and beam positioning back
        /// the Start and Range properties; starts at 0.
        /// </summary>
        private int _currentContextId;

        public AScanWindow(
            IPhasedArrayConventionalContextGroup businessContextGroup,
            ICalibrationService calibrationService,
            UltrasoundCorrectionType ultrasoundCorrectionType,
            UltrasoundUnitType ultrasoundUnitType,
            IInternalProbe probe)
        {
            this._businessContextGroup = businessContextGroup;
            this._calibrationService = calibrationService;
            _currentContextId = 0;
            _notificationLock = new NotificationLock(NotificationLockProvider.Instance.PropertyChangedLock);

            // Built before the unit-type settings and the synchronization because both receive
            // this instance and follow its later changes.
            _isReadOnly = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .SetValue(!_businessContextGroup.AScanWindow.CanBeSet.Value)
                .BuildResult($"{nameof(IsReadOnly)}_Value");

            _ultrasoundUnitTypeSettings = new UltrasoundUnitTypeSettings(ultrasoundCorrectionType, ultrasoundUnitType, _businessContextGroup, _isReadOnly);

            // Left null when the business group has no synchronization; every member that uses it
            // checks for that.
            _ascanSynchronization = businessContextGroup.AScanSynchronization == null ? null
                : new AscanSynchronization(businessContextGroup, _isReadOnly, probe);

            // One double builder is reused for Delay, Range, ProgrammedRange, Start and
            // ProgrammedStart, each starting with Reset, and is released when the using block
            // ends.
            using (BuilderUtils.CreateNumericPropertyBuilder(out NumericPropertyBuilder<double> builder, _notificationLock))
            {
                Minoza.BusinessCore.IContext currentContext = _businessContextGroup.Contexts[_currentContextId];

                // Fields are passed as out arguments, so each parameter aliases the field itself;
                // once an Initialize method assigns it, the field is already usable, which is why
                // those methods can call UpdateDebugInformation on the field directly.
                InitializeAutomaticPointQuantity(out _automaticPointQuantity,out _automaticPointQuantityValue);
                InitializeDelay(out _delay, builder);
                InitializeExtraRange(out _extraRange);
                InitializePointQuantity(out _pointQuantity);
                InitializeRange(out _range, currentContext.AscanWindow.RangeInDepth, builder, ultrasoundCorrectionType);
                InitializeProgrammedRange(out _programmedRange, currentContext.AscanWindow.ProgrammedRangeInDepth, builder);
                // Order matters: NetDigitizingFrequency reads both _scaleFactor and
                // _effectiveDigitizingFrequency, and EffectiveDigitizingPeriod reads _scaleFactor,
                // so both must exist before those two are built.
                _scaleFactor = InitializeScaleFactor();
                _effectiveDigitizingFrequency = InitializeEffectiveDigitizingFrequency();
                _netDigitizingFrequency = InitializeNetDigitizingFrequency();
                _effectiveDigitizingPeriod = InitializeEffectiveDigitizingPeriod();
                InitializeStart(out _start, currentContext.AscanWindow.StartInDepth, builder, ultrasoundCorrectionType);
                InitializeProgrammedStart(out _programmedStart, currentContext.AscanWindow.ProgrammedStartInDepth, builder);
            }

            // Recolors Start and Range when the settings change their unit color.
            _ultrasoundUnitTypeSettings.UnitColor.ValueChanged += OnUnitColorChanged;

            RegisterToBusinessGroupEvents();
        }

        /// <summary>
        /// A constant of 100 in frequency units, bounded to exactly 100..100 and read-only.
        /// </summary>
        private static NumericProperty<int> InitializeEffectiveDigitizingFrequency()
        {
            return PropertyBuilderPool.Instance
                .GetLocalNumericPropertyBuilderInstance<int>(null)
                .SetValue(100)
                .SetBoundary(100, 100)
                .SetUnit(BaseUtil.Net.Unit.UnitType.Frequency)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.Frequency, new[] { 1 }, 1, 0)
                .SetReadOnly(true)
                .BuildResult("ViewModelEffectiveDigitizingFrequency_Property");
        }

        private NumericProperty<int> InitializeNetDigitizingFrequency()
        {
            return PropertyBuilderPool.Instance
                .GetLocalNumericPropertyBuilderInstance<int>(null)
                .SetValue(GetNetDigitizingFrequencyValue())
                .SetBoundary(0, 100)
                .SetUnit(BaseUtil.Net.Unit.UnitType.Frequency)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.Frequency, new[] { 1 }, 1, 0)
                .SetReadOnly(true)
                .BuildResult("ViewModelNetDigitizingFrequency_Property");
        }

        /// <summary>
        /// Divides the fixed effective frequency by the scale factor with integer division: a
        /// factor of 4 gives 25, a factor of 3 gives 33. A factor of 0 returns the undivided 100
        /// instead of throwing.
        /// </summary>
        private int GetNetDigitizingFrequencyValue()
        {
            var denominator = _scaleFactor.Value;
            if (denominator == 0)
            {
                return _effectiveDigitizingFrequency.Value;
            }

            return _effectiveDigitizingFrequency.Value / denominator;
        }

        private NumericProperty<int> InitializeEffectiveDigitizingPeriod()
        {
            return PropertyBuilderPool.Instance
                .GetLocalNumericPropertyBuilderInstance<int>(null)
                .SetValue(GetEffectiveDigitizingPeriodValue())
                .SetBoundary(0, 1000)
                .SetUnit(BaseUtil.Net.Unit.UnitType.TimeNs)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.TimeNs, new[] { 1 }, 1, 0)
                .SetReadOnly(true)
                .BuildResult("ViewModelNetDigitizingFrequency_Property");
        }

        /// <summary>
        /// Ten nanoseconds per unit of scale factor: a factor of 4 gives 40, kept within the
        /// 0..1000 boundary of the property.
        /// </summary>
        private int GetEffectiveDigitizingPeriodValue()
        {
            return _scaleFactor.Value * 10;
        }

        /// <summary>
        /// The observable value computes its state from IsPointQuantityAuto and writes through
        /// SetPointQuantityAuto. The property then wraps it through the field, which the out alias
        /// has already set.
        /// </summary>
        private void InitializeAutomaticPointQuantity(out ValueProperty<bool> valueProperty, out ObservableValue<bool> observableValue)
        {
            observableValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .SetValue(IsPointQuantityAuto, SetPointQuantityAuto)
                .BuildResult($"{nameof(AutomaticPointQuantity)}_Value");

            valueProperty = PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_automaticPointQuantityValue)
                .BuildResult($"{nameof(AutomaticPointQuantity)}_Property");
        }

        private void InitializeDelay(out NumericProperty<double> numericProperty, NumericPropertyBuilder<double> builder)
        {
            // Wedge delay steps are fixed at 0.01, 0.1 and 1 regardless of unit, with 0.1 chosen
            // as the starting step below.
            PredefinedStrategy<double> strategy = new PredefinedStrategy<double>(
                    new double[] {0.01, 0.1, 1},
                    builder.NotificationLock);

            numericProperty = builder.Reset()
                .SetSourceValue(_businessContextGroup.WedgeDelay)
                .SetUnit(_businessContextGroup.WedgeDelay.Unit)
                .SetIncrementPreDefined(strategy)
                .SetDecimalDigits(TimeDecimalDigits)
                .BuildResult(nameof(Delay));

            _delay.UpdateDebugInformation(GetType().FullName, nameof(InitializeDelay));

            //Set the IncrementChoices so that the initial value is 0.1
            _delay.IncrementsChoice.Value = 0.1;
        }

        /// <summary>
        /// Converts between the business and model extra-range enums in both directions with the
        /// shared model converter.
        /// </summary>
        private void InitializeExtraRange(out ConvertibleChoiceProperty<BusinessCore.AscanExtraRangeType, AscanExtraRangeType> choiceProperty)
        {
            choiceProperty = PropertyBuilderPool.Instance
                .GetConvertibleChoicePropertyBuilderInstance<BusinessCore.AscanExtraRangeType, AscanExtraRangeType>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_businessContextGroup.AScanExtraRange)
                .SetConverter(ModelEnumsConverter.AscanExtraRangeConverter)
                .BuildResult(nameof(ExtraRange));

            _extraRange.UpdateDebugInformation(GetType().FullName, nameof(InitializeExtraRange));
        }

        private void InitializePointQuantity(out NumericProperty<int> numericProperty)
        {
            // Read-only flag for the property's setter: it is recomputed from
            // IsChangingPointQuantitySupported, so point quantity is locked for single phased
            // array TOFD or while the window is read-only.
            ObservableValue<bool> readOnlyAwareReadOnlyValue = new ObservableValueBuilder<bool>(nameof(InitializePointQuantity))
                .SetReadOnly(true)
                .SetValue(() => !IsChangingPointQuantitySupported(), false)
                .BuildResult();

            // Steps are multiples of the business resolution: a resolution of 4 yields 4, 20 and
            // 100.
            IEnumerable<int> pointQuantityIncrements = CalculatePointQuantityIncrements();

            const bool readOnlyAwareReset = true;

            // Writes go to SetPointQuantity, which programs an explicit count and so always turns
            // automatic point quantity off.
            numericProperty = PropertyBuilderPool.Instance
                .GetNumericPropertyBuilderInstance<int>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_businessContextGroup.AScanWindow.PointsQuantity)
                .SetUnit(BaseUtil.Net.Unit.UnitType.None)
                .SetIncrementPreDefined(pointQuantityIncrements)
                .SetDecimalDigits(0)
                .SetDelegatedSetter(SetPointQuantity, readOnlyAwareReadOnlyValue, readOnlyAwareReset)
                .BuildResult(nameof(PointQuantity));

            _pointQuantity.UpdateDebugInformation(GetType().FullName, nameof(InitializePointQuantity));

            // Starts the increment selector at 25.
            _pointQuantity.IncrementsChoice.Value = 25;
        }

        /// <summary>
        /// Millimeter defaults to a step of 1 with 2 decimals, inch to 0.1 with 3 decimals, and
        /// microseconds to the technique-dependent step with 2 decimals.
        /// </summary>
        private void AddStartRangeUnitParameters(NumericPropertyBuilder<double> builder)
        {
            var actualTimeIncrements = GetTimeIncrements();

            var defaultTimeValue = GetDefaultTimeIncrement();

            //Time increments must be kept set first so that IncrementChoice.SetDefaults() do not reset the time increment to 1
            builder.AddUnitParameters(BaseUtil.Net.Unit.UnitType.Millimeter, MetricIncrements, 1, 2)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.Inch, ImperialIncrements, 0.1, 3)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.TimeUs, actualTimeIncrements, defaultTimeValue, 2);
        }

        /// <summary>
        /// Returns 0.1 for TOFD and 1 otherwise; a null group or technique compares unequal and
        /// gives 1.
        /// </summary>
        private double GetDefaultTimeIncrement()
        {
            var defaultTimeValue = _businessContextGroup?.InspectionTechnique?.Value ==
                                   InspectionTechnique.Tofd
                ? 0.100
                : 1;
            return defaultTimeValue;
        }

        private double[] GetTimeIncrements()
        {
            var actualTimeIncrements = _businessContextGroup?.InspectionTechnique?.Value ==
                                       InspectionTechnique.Tofd
                ? TimeIncrementsTofd
                : TimeIncrements;
            return actualTimeIncrements;
        }

        /// <summary>
        /// Range is bound to the given context's range in depth, displayed through the settings'
        /// unit converter and colored by correction type. Writes go to SetRange and are blocked
        /// while IsReadOnly is true.
        /// </summary>
        private void InitializeRange(out NumericProperty<double> numericProperty, IBoundedValue<double> boundedValue, NumericPropertyBuilder<double> builder, UltrasoundCorrectionType ultrasoundCorrectionType)
        {
            builder.Reset()
                .SetSourceValue(boundedValue)
                .SetUnit(UltrasoundUnitTypeSettings.AscanWindowUnitConverter.TargetUnit)
                .SetColor(GetColorAccordingToUltrasoundCorrectionType(ultrasoundCorrectionType))
                .SetUnitConverter(UltrasoundUnitTypeSettings.AscanWindowUnitConverter)
                .SetDelegatedSetter(SetRange, IsReadOnly, true);

            AddStartRangeUnitParameters(builder);

            numericProperty = builder.BuildResult(nameof(Range));
            _range.UpdateDebugInformation(GetType().FullName, nameof(InitializeRange));
        }

        /// <summary>
        /// Unknown correction types fall through to the true-depth ruler color.
        /// </summary>
        internal static Color GetColorAccordingToUltrasoundCorrectionType(UltrasoundCorrectionType ultrasoundCorrectionType)
        {
            switch (ultrasoundCorrectionType)
            {
                default:
                case Model.UltrasoundTechnology.UltrasoundCorrectionType.TrueDepth: return UltrasoundColors.UltrasoundTrueDepthRulerColor;
                case Model.UltrasoundTechnology.UltrasoundCorrectionType.HalfPath: return UltrasoundColors.UltrasoundHalfPathRulerColor;
                case Model.UltrasoundTechnology.UltrasoundCorrectionType.FullPath: return UltrasoundColors.UltrasoundFullPathRulerColor;
            }
        }

        /// <summary>
        /// The programmed range mirrors the business value read-only and keeps the true-depth
        /// color, because OnUnitColorChanged recolors only Start and Range.
        /// </summary>
        private void InitializeProgrammedRange(out NumericProperty<double> numericProperty, IBoundedValue<double> boundedValue, NumericPropertyBuilder<double> builder)
        {
            builder.Reset()
                .SetSourceValue(boundedValue)
                .SetUnit(UltrasoundUnitTypeSettings.AscanWindowUnitConverter.TargetUnit)
                .SetColor(UltrasoundColors.UltrasoundTrueDepthRulerColor)
                .SetUnitConverter(UltrasoundUnitTypeSettings.AscanWindowUnitConverter)
                .SetReadonly(true);

            AddStartRangeUnitParameters(builder);

            numericProperty = builder.BuildResult(nameof(ProgrammedRange));
        }

        private NumericProperty<int> InitializeScaleFactor()
        {
            IValue<int> scaleFactorValue = _businessContextGroup.AScanWindow.ScaleFactor;
            return PropertyBuilderPool.Instance
                .GetNumericPropertyBuilderInstance<int>(null)
                .SetSourceValue(scaleFactorValue)
                .BuildResult($"{nameof(ScaleFactor)}");
        }

        /// <summary>
        /// Same construction as Range but bound to the start in depth, with writes routed to
        /// SetStart.
        /// </summary>
        private void InitializeStart(out NumericProperty<double> numericProperty, IBoundedValue<double> boundedValue, NumericPropertyBuilder<double> builder, UltrasoundCorrectionType ultrasoundCorrectionType)
        {
            builder.Reset()
                .SetSourceValue(boundedValue)
                .SetUnit(UltrasoundUnitTypeSettings.AscanWindowUnitConverter.TargetUnit)
                .SetColor(GetColorAccordingToUltrasoundCorrectionType(ultrasoundCorrectionType))
                .SetUnitConverter(UltrasoundUnitTypeSettings.AscanWindowUnitConverter)
                .SetDelegatedSetter(SetStart, IsReadOnly, true);

            AddStartRangeUnitParameters(builder);

            numericProperty = builder.BuildResult(nameof(Start));
            _start.UpdateDebugInformation(GetType().FullName, nameof(InitializeStart));
        }

        /// <summary>
        /// Read-only mirror of the programmed start, built like ProgrammedRange.
        /// </summary>
        private void InitializeProgrammedStart(out NumericProperty<double> numericProperty, IBoundedValue<double> boundedValue, NumericPropertyBuilder<double> builder)
        {
            builder.Reset()
                .SetSourceValue(boundedValue)
                .SetUnit(UltrasoundUnitTypeSettings.AscanWindowUnitConverter.TargetUnit)
                .SetColor(UltrasoundColors.UltrasoundTrueDepthRulerColor)
                .SetUnitConverter(UltrasoundUnitTypeSettings.AscanWindowUnitConverter)
                .SetReadonly(true);

            AddStartRangeUnitParameters(builder);

            numericProperty = builder.BuildResult(nameof(ProgrammedStart));
        }

        /// <summary>
        /// Maps the model extra-range type to the business type, asks the group for the allowed
        /// range, and copies its minimum and maximum into a model Limits.
        /// </summary>
        public Model.Tool.Limits GetCompatibleRange(AscanExtraRangeType type)
        {
            var businessType = Model.Tool.Converter.ModelEnumsConverter.AscanExtraRangeConverter.Convert(type);
            return ConvertBusinessLimitsToModel(_businessContextGroup.GetCompatibleRange(businessType));
        }

        public Model.Tool.Limits GetCompatibleStart(AscanExtraRangeType type)
        {
            var businessType = Model.Tool.Converter.ModelEnumsConverter.AscanExtraRangeConverter.Convert(type);
            return ConvertBusinessLimitsToModel(_businessContextGroup.GetCompatibleStart(businessType));
        }

        /// <summary>
        /// Indexing Contexts with the new id happens before any field changes, so an invalid id
        /// throws before _currentContextId is updated.
        /// </summary>
        public void UpdateCurrentContext(int currentContextId)
        {
            Minoza.BusinessCore.IContext currentContext = _businessContextGroup.Contexts[currentContextId];
            _currentContextId = currentContextId;
            _ascanSynchronization?.UpdateCurrentContext(currentContextId);

            // Rebinding the four properties and the refracted angle inside one locked scope holds
            // back property-changed notifications until the scope ends.
            using (_notificationLock.GetLockedScope())
            {
                _start.BoundedValue = currentContext.AscanWindow.StartInDepth;
                _programmedStart.BoundedValue = currentContext.AscanWindow.ProgrammedStartInDepth;
                _range.BoundedValue = currentContext.AscanWindow.RangeInDepth;
                _programmedRange.BoundedValue = currentContext.AscanWindow.ProgrammedRangeInDepth;
                UltrasoundUnitTypeSettings.ContextRefractedAngle = currentContext.BeamPositioning.RefractedAngle.Value;
            }
        }

        /// <summary>
        /// Ignored when the group has no A-scan synchronization.
        /// </summary>
        internal void SetGates(Gate.IGateCollection gateCollection)
        {
            if (_ascanSynchronization == null) return;
            _ascanSynchronization.Gates = gateCollection;
        }

        /// <summary>
        /// Handlers are removed before the synchronization and properties are disposed. The
        /// notification lock goes last because the properties were built with it.
        /// </summary>
        public void Dispose()
        {
            UnregisterFormationSettings();

            _ultrasoundUnitTypeSettings.UnitColor.ValueChanged -= OnUnitColorChanged;

            UnregisterFromBusinessGroupEvents();

            _ascanSynchronization?.Dispose();

            _ultrasoundUnitTypeSettings.Dispose();
            _automaticPointQuantity.Dispose();
            _delay.Dispose();
            _extraRange.Dispose();
            _pointQuantity.Dispose();
            _range.Dispose();
            _scaleFactor.Dispose();
            _effectiveDigitizingFrequency.Dispose();
            _netDigitizingFrequency.Dispose();
            _effectiveDigitizingPeriod.Dispose();
            _start.Dispose();

            _notificationLock.Dispose();
        }

        /// <summary>
        /// A null formation is ignored. Otherwise a trigger calls UpdateConventionalRefractedAngle
        /// whenever the formation's refracted angle changes; UnregisterFormationSettings disposes
        /// it.
        /// </summary>
        public void ObserveConventionalFormation(IConventionalFormation conventionalFormation)
        {
            if (conventionalFormation == null)
            {
                return;
            }

            _conventionalRefractedAngleActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(conventionalFormation.RefractedAngle, UpdateConventionalRefractedAngle);
        }

        public void ApplySetup(GroupSetup groupSetup)
        {
            UltrasoundUnitTypeSettings.ApplySetup(groupSetup);
        }

        /// <summary>
        /// Single phased array with TOFD never allows point quantity changes; in every other case
        /// the window's read-only state decides.
        /// </summary>
        private bool IsChangingPointQuantitySupported()
        {
            if (_businessContextGroup.GroupTechnology.Convert() == Technology.SinglePhasedArray && _businessContextGroup.InspectionTechnique.Value ==
                InspectionTechnique.Tofd)
            {
                return false;
            }

            return !IsReadOnly.Value;
        }

        /// <summary>
        /// Only the editable Start and Range take the new color.
        /// </summary>
        private void OnUnitColorChanged(object sender, EventArgs eventArgs)
        {
            var color = this._ultrasoundUnitTypeSettings.UnitColor.Value; 
            _start.Color = color;
            _range.Color = color;
        }

        private static Model.Tool.Limits ConvertBusinessLimitsToModel(BusinessCore.Limits limits)
        {
            return new Model.Tool.Limits {Maximum = limits.Maximum, Minimum = limits.Minimum};
        }

        /// <summary>
        /// Reprograms the current window unchanged except for the automatic flag, which the
        /// business layer then expresses as a programming strategy.
        /// </summary>
        private void SetPointQuantityAuto(bool value)
        {
            SetWindow(_start.Value, _range.Value, _pointQuantity.Value, value);
        }

        /// <summary>
        /// Automatic is reported for either the fixed point quantity or the fixed resolution
        /// strategy; any other strategy reads as manual.
        /// </summary>
        private bool IsPointQuantityAuto()
        {
            var ascanWindowProgrammingStrategy = _businessContextGroup.AScanWindow.AscanWindowProgrammingStrategy.Value;
            return ascanWindowProgrammingStrategy == BusinessCore.AscanWindowProgrammingStrategy.FixedPointQuantity ||
                   ascanWindowProgrammingStrategy == BusinessCore.AscanWindowProgrammingStrategy.FixedResolution;
        }

        /// <summary>
        /// Start and Range setters keep the current automatic state and replace only their own
        /// value.
        /// </summary>
        private void SetStart(double value)
        {
            SetWindow(value, _range.Value, _pointQuantity.Value, IsPointQuantityAuto());
        }

        private void SetRange(double value)
        {
            SetWindow(_start.Value, value, _pointQuantity.Value, IsPointQuantityAuto());
        }

        /// <summary>
        /// Passing false makes an explicit point quantity override any automatic strategy.
        /// </summary>
        private void SetPointQuantity(int value)
        {
            SetWindow(_start.Value, _range.Value, value, false);
        }

        /// <summary>
        /// Converts start and range with the factor for the current correction type, programs the
        /// business window, then refreshes DGS. Unsupported correction types throw from
        /// GetBusinessProgrammationInfos before anything is programmed.
        /// </summary>
        public void SetWindow(double start, double range, int pointQuantity, bool autoPointQuantity, double referenceAngle)
        {
            GetBusinessProgrammationInfos(out UnitType unit, out PathCorrectionType pathCorrection, out AngleCorrectionType angleCorrection);
            double correlation = UltrasoundUnitTypeSettings.GetUnitConverterConversionFactor(unit, pathCorrection, angleCorrection);
            // The converted values are treated as tenths of nanoseconds, as the business SetInTime
            // overloads are called with them directly.
            double startInTenthOfNanoseconds = start * correlation;
            double rangeInTenthOfNanoseconds = range * correlation;

            // True depth passes double times together with the reference angle so the business
            // layer can apply angle correction. Half and full path pass whole times with no angle.
            if (UltrasoundCorrectionType.Value == Model.UltrasoundTechnology.UltrasoundCorrectionType.TrueDepth)
            {
                if (autoPointQuantity)
                {
                    _businessContextGroup.AScanWindow.SetInTimeWithAutoPointQuantity(startInTenthOfNanoseconds, rangeInTenthOfNanoseconds, referenceAngle);
                }
                else
                {
                    _businessContextGroup.AScanWindow.SetInTime(startInTenthOfNanoseconds, rangeInTenthOfNanoseconds, referenceAngle, pointQuantity);
                }
            }
            else //half path or full path
            {
                if (autoPointQuantity)
                {
                    // The casts to long drop fractions toward zero: 1234.7 becomes 1234.
                    _businessContextGroup.AScanWindow.SetInTimeWithAutoPointQuantity((long)startInTenthOfNanoseconds, (long)rangeInTenthOfNanoseconds);
                }
                else
                {
                    _businessContextGroup.AScanWindow.SetInTime((long)startInTenthOfNanoseconds, (long)rangeInTenthOfNanoseconds, pointQuantity);
                }
            }

            // Runs after each programming, so any window change also recalculates the DGS curve.
            UpdateDgsCurve();
        }

        public void SetAscanSynchronizationReadOnly(bool isReadOnly)
        {
            _ascanSynchronization?.SetSourceSynchronizationReadOnly(isReadOnly);
        }

        /// <summary>
        /// Only when DGS calibration exists, a temporary editor recomputes the curve from the first
        /// context's stored echo position and amplitude and is then disposed.
        /// </summary>
        private void UpdateDgsCurve()
        {
            if (!_businessContextGroup.CalibrationState.DistanceGainSizingCalibrated.Value)
            {
                return;
            }

            LiveDgsEditor liveDgsEditor = new LiveDgsEditor(_calibrationService, _businessContextGroup, State.Idle, null);
            IDGSContextInfo dgsContextInfo = _businessContextGroup.Contexts.First().DgsInfo;
            liveDgsEditor.CalculateDgs(dgsContextInfo.EchoPosition, dgsContextInfo.EchoAmplitude);
            liveDgsEditor.Dispose();
        }

        /// <summary>
        /// Private overload used by the property setters; it supplies the current context's
        /// refracted angle as the reference angle.
        /// </summary>
        private void SetWindow(double start, double range, int pointQuantity, bool autoPointQuantity)
        {
            SetWindow(start, range, pointQuantity, autoPointQuantity, UltrasoundUnitTypeSettings.ContextRefractedAngle);
        }

        /// <summary>
        /// True depth works in millimeters with angle correction. Half and full path work in the
        /// Full unit with path correction. Any other value throws InvalidOperationException.
        /// </summary>
        private void GetBusinessProgrammationInfos(out UnitType unit, out PathCorrectionType pathCorrection, out AngleCorrectionType angleCorrection)
        {
            switch (UltrasoundCorrectionType.Value)
            {
                case Model.UltrasoundTechnology.UltrasoundCorrectionType.TrueDepth:
                    unit = BaseUtil.Net.Unit.UnitType.Millimeter;
                    pathCorrection = PathCorrectionType.NoCorrection;
                    angleCorrection = AngleCorrectionType.Apply;
                    break;
                case Model.UltrasoundTechnology.UltrasoundCorrectionType.HalfPath:
                case Model.UltrasoundTechnology.UltrasoundCorrectionType.FullPath:
                    unit = BaseUtil.Net.Unit.UnitType.Full;
                    pathCorrection = PathCorrectionType.Apply;
                    angleCorrection = AngleCorrectionType.NoCorrection;
                    break;
                default:
                    throw new InvalidOperationException($"{nameof(UltrasoundCorrectionType)} not supported by ${MethodBase.GetCurrentMethod()}");
            }
        }

        private IEnumerable<int> CalculatePointQuantityIncrements()
        {
            var resolution = _businessContextGroup.AScanWindow.PointsQuantity.Resolution;

            return new List<int>
            {
                resolution,
                5 * resolution,
                25 * resolution
            };
        }

        /// <summary>
        /// Every handler attached here is detached in UnregisterFromBusinessGroupEvents, which
        /// Dispose calls.
        /// </summary>
        private void RegisterToBusinessGroupEvents()
        {
            _businessContextGroup.Velocity.TotalVelocity.ValueChanged += OnTotalVelocityValueChanged;
            _businessContextGroup.AScanWindow.AscanWindowProgrammingStrategy.ValueChanged += OnAscanWindowProgrammingStrategyValueChanged;
            _businessContextGroup.AScanWindow.CanBeSet.ValueChanged += OnCanBeSetValueChanged;
            _businessContextGroup.InspectionTechnique.ValueChanged += OnInspectionTechniqueChanged;

            _businessContextGroup.AScanWindow.ScaleFactor.ValueChanged += OnScaleFactorValueChanged;
        }

        /// <summary>
        /// Recomputes the two derived figures from the new scale factor; the effective frequency
        /// itself is constant.
        /// </summary>
        private void OnScaleFactorValueChanged(object sender, EventArgs e)
        {
            _netDigitizingFrequency.SetValue(GetNetDigitizingFrequencyValue());
            _effectiveDigitizingPeriod.SetValue(GetEffectiveDigitizingPeriodValue());
        }

        /// <summary>
        /// Pulse echo resets the window to its defaults and switches correction to true depth.
        /// Every other technique only swaps the time increments, choosing the TOFD set when the
        /// technique is TOFD.
        /// </summary>
        private void OnInspectionTechniqueChanged(object sender, EventArgs e)
        {
            if (_businessContextGroup.InspectionTechnique.Value == InspectionTechnique.PulseEcho)
            {
                _businessContextGroup.AScanWindow.SetInTime(0L,
                                                            DefaultRangeUtConventionalPulseEchoTenthOfNanos, DefaultPointQuantityUtConventionalPulseEcho);
                UltrasoundCorrectionType.Value = Model.UltrasoundTechnology.UltrasoundCorrectionType.TrueDepth;
            }
            else
            {
                ToTofdIncrementsAndUnits();
            }
        }

        /// <summary>
        /// Updates only the microsecond parameters, using the same selection as
        /// AddStartRangeUnitParameters, on all four start and range properties.
        /// </summary>
        private void ToTofdIncrementsAndUnits()
        {
            var actualTimeIncrements = GetTimeIncrements();

            var defaultTimeValue = GetDefaultTimeIncrement();

            //Time increments must be kept set first so that IncrementChoice.SetDefaults() do not reset the time increment to 1
            _start.UpdateUnitParameters(BaseUtil.Net.Unit.UnitType.TimeUs, actualTimeIncrements, defaultTimeValue, 2);
            _range.UpdateUnitParameters(BaseUtil.Net.Unit.UnitType.TimeUs, actualTimeIncrements, defaultTimeValue, 2);
            _programmedStart.UpdateUnitParameters(BaseUtil.Net.Unit.UnitType.TimeUs, actualTimeIncrements, defaultTimeValue, 2);
            _programmedRange.UpdateUnitParameters(BaseUtil.Net.Unit.UnitType.TimeUs, actualTimeIncrements, defaultTimeValue, 2);
        }

        /// <summary>
        /// Keeps the shared read-only flag equal to the negation of CanBeSet, which also locks the
        /// settings, the synchronization and the Start and Range setters.
        /// </summary>
        private void OnCanBeSetValueChanged(object sender, EventArgs e)
        {
            _isReadOnly.SetValue(!_businessContextGroup.AScanWindow.CanBeSet.Value);
        }

        private void UnregisterFromBusinessGroupEvents()
        {
            _businessContextGroup.Velocity.TotalVelocity.ValueChanged -= OnTotalVelocityValueChanged;
            _businessContextGroup.AScanWindow.AscanWindowProgrammingStrategy.ValueChanged -= OnAscanWindowProgrammingStrategyValueChanged;
            _businessContextGroup.AScanWindow.CanBeSet.ValueChanged -= OnCanBeSetValueChanged;
            _businessContextGroup.InspectionTechnique.ValueChanged -= OnInspectionTechniqueChanged;

            _businessContextGroup.AScanWindow.ScaleFactor.ValueChanged -= OnScaleFactorValueChanged;
        }

        /// <summary>
        /// Reassigns the current context's bounded values to the four properties after a velocity
        /// change. Unlike UpdateCurrentContext, this runs outside the notification lock and leaves
        /// the refracted angle untouched.
        /// </summary>
        private void OnTotalVelocityValueChanged(object sender, EventArgs e)
        {
            Minoza.BusinessCore.IContext currentContext = _businessContextGroup.Contexts[_currentContextId];

            _start.BoundedValue = currentContext.AscanWindow.StartInDepth;
            _programmedStart.BoundedValue = currentContext.AscanWindow.ProgrammedStartInDepth;

            _range.BoundedValue = currentContext.AscanWindow.RangeInDepth;
            _programmedRange.BoundedValue = currentContext.AscanWindow.ProgrammedRangeInDepth;
        }

        /// <summary>
        /// The automatic flag is computed, not stored, so listeners learn of the new strategy only
        /// through this explicit notification.
        /// </summary>
        private void OnAscanWindowProgrammingStrategyValueChanged(object sender, EventArgs e)
        {
            _automaticPointQuantityValue.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// The incoming angle is not used; the current context's beam positioning angle is read
        /// instead, after the four properties are rebound.
        /// </summary>
        private void UpdateConventionalRefractedAngle(double refractedAngle)
        {
            var currentContext = _businessContextGroup.Contexts[_currentContextId];

            _start.BoundedValue = currentContext.AscanWindow.StartInDepth;
            _programmedStart.BoundedValue = currentContext.AscanWindow.ProgrammedStartInDepth;

            _range.BoundedValue = currentContext.AscanWindow.RangeInDepth;
            _programmedRange.BoundedValue = currentContext.AscanWindow.ProgrammedRangeInDepth;

            UltrasoundUnitTypeSettings.ContextRefractedAngle = currentContext.BeamPositioning.RefractedAngle.Value;
        }

        /// <summary>
        /// Clears the field after disposing so a second Dispose does nothing here.
        /// </summary>
        private void UnregisterFormationSettings()
        {
            _conventionalRefractedAngleActionTrigger?.Dispose();
            _conventionalRefractedAngleActionTrigger = null;
        }
    }
}
