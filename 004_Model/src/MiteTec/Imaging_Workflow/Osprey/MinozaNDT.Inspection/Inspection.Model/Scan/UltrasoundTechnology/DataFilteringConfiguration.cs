/*
 * Wraps a business context group's filtering settings (averaging factor, pulse width and its type,
 * rejection level, video filter and pulser frequency) as presentation properties made with the
 * pooled builders. The rejection level passes through an extra bounded value that converts the
 * business value with a percentage-mode converter, so the number shown depends on _percentageMode.
 * That mode is read once at construction and changed later only by SetPercentageMode. Whether the
 * pulser frequency can be edited follows a PulserFrequencyAvailability helper: its observable flag
 * sets IsReadOnly once at construction and again on each flag change. Dispose unhooks that flag
 * and disposes the wrapped properties.
 */
using System;
using BaseUtil.Net;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Diagnostic;
using Minoza.Model.Probe;
using Minoza.Model.Tool.Converter;


namespace Minoza.Model.UltrasoundTechnology
{
    internal sealed class DataFilteringConfiguration : IDataFilteringConfiguration
    {
        #region Members
        private IPhasedArrayConventionalContextGroup _businessContextGroup;
        private PulserFrequencyAvailability _pulserFrequencyAvailability;
        /// <summary>
        /// True only while the scaled value's setter is writing to the business rejection level, so
        /// OnBusinessRejectLevelChanged ignores the change event caused by that write.
        /// </summary>
        private bool _settingRejectLevel;
        /// <summary>
        /// Read by the converter lambda on every conversion, so changing this field changes what
        /// the rejection level reports without rebuilding any property.
        /// </summary>
        private double _percentageMode;
        private readonly NumericProperty<double> _pulseWidth;
        private readonly NumericProperty<double> _rejectionLevel;
        private readonly ValueProperty<bool> _isVideoFilterEnabled;
        private readonly ChoiceProperty<uint> _averagingFactors;
        private readonly NumericProperty<double> _pulserFrequency;
        /// <summary>
        /// Bounded value that sits between the business rejection level and _rejectionLevel and
        /// applies the percentage-mode conversion in both directions.
        /// </summary>
        private readonly BoundedValue<double> _scaledRejecetionLevel;
        private readonly ChoiceProperty<PulseWidthType> _pulseWidthType;
        #endregion


        #region Properties
        public IChoiceProperty<uint> AveragingFactors { get { return _averagingFactors; } }
        /// <summary>
        /// Passed straight through from the business group rather than wrapped, so it is neither
        /// built nor disposed here.
        /// </summary>
        public IChoiceValue<Filter.FilterInfo> Filters { get { return _businessContextGroup.Filter; } }
        public IValueProperty<bool> IsVideoFilterEnabled { get { return _isVideoFilterEnabled; } }
        public INumericProperty<double> PulserFrequency { get {return _pulserFrequency;}}
        public INumericProperty<double> PulseWidth { get { return _pulseWidth; } } 
        public INumericProperty<double> RejectionLevel { get { return _rejectionLevel; } }
        public IChoiceProperty<PulseWidthType> PulseWidthType { get { return _pulseWidthType; } }
        #endregion


        #region Constructors
        public DataFilteringConfiguration(IPhasedArrayConventionalContextGroup businessContextGroup, IInternalProbe probe,
            Func<double> percentageModeGetter)
        {
            // Only the probe is checked; businessContextGroup is dereferenced a few lines below,
            // so a null group fails there instead.
            if (probe == null)
            {
                throw new ArgumentNullException("probe");
            }

            _businessContextGroup = businessContextGroup;
            // The getter is called just this once; later mode changes must come through
            // SetPercentageMode.
            _percentageMode = percentageModeGetter();

            var chooser = ValueBuilderPool.Instance;
            var builders = PropertyBuilderPool.Instance;
            Action<string> propertyHandler = DiagnosticSingleton.HandlePropertyLogging;

            _pulserFrequencyAvailability = new PulserFrequencyAvailability(businessContextGroup.GroupTechnology.Convert(), probe);
            _averagingFactors = builders.GetChoicePropertyBuilderInstance<uint>(propertyHandler).SetSourceValue(_businessContextGroup.AveragingFactor)
                .BuildResult("AveragingFactors_Property");
            _averagingFactors.UpdateDebugInformation(base.GetType().FullName, ".ctor");
            var numericBuilder = builders.GetNumericPropertyBuilderInstance<double>(propertyHandler);
            // The pulse width has a single predefined increment of 2.5, which is selected once the
            // property is built.
            var predefinedPulserWidthSteps = new PredefinedStrategy<double>(new[] { 2.5 }, numericBuilder.NotificationLock);
            _pulseWidth = numericBuilder.SetSourceValue(_businessContextGroup.PulseWidth)
                .SetIncrementPreDefined(predefinedPulserWidthSteps)
                .SetDecimalDigits(1)
                .SetUnit(UnitType.None)
                .BuildResult("PulseWidth_Property");
            _pulseWidth.UpdateDebugInformation(base.GetType().FullName, ".ctor");
            _pulseWidth.IncrementsChoice.Value = 2.5;
            _pulseWidthType = builders.GetChoicePropertyBuilderInstance<PulseWidthType>(propertyHandler)
                .SetSourceValue(_businessContextGroup.PulseWidthType)
                .BuildResult("PulseWidthType_Property");

            // Must run after _businessContextGroup and _percentageMode are assigned, because it
            // reads the group's RejectionLevel and builds a converter over _percentageMode. The
            // readonly fields are filled through out parameters, which C# allows only inside the
            // constructor.
            InitializeRejectLevel(out _rejectionLevel, out _scaledRejecetionLevel);
            _isVideoFilterEnabled = builders.GetValuePropertyBuilderInstance<bool>(propertyHandler).SetSourceValue(businessContextGroup.IsVideoFilterEnabled)
                .BuildResult("IsVideoFilterEnabled_Property");
            _isVideoFilterEnabled.UpdateDebugInformation(base.GetType().FullName, ".ctor");
            var predefinedPulserFrequencySteps = new[] { 1.0 };
            // The builder already used for the pulse width is reset and reused for the pulser
            // frequency, which has a single 1.0 step, two decimals and a hertz unit.
            _pulserFrequency = numericBuilder.Reset().
                SetSourceValue(_businessContextGroup.PulserFrequency)
                .SetIncrementPreDefined(predefinedPulserFrequencySteps)
                .SetUnit(UnitType.Hertz)
                .SetDecimalDigits(2)
                .BuildResult("PulserFrequency");
            _pulserFrequency.UpdateDebugInformation(base.GetType().FullName, ".ctor");
            _pulserFrequency.IncrementsChoice.Value = 1.0;
            // Subscribe first, then apply the current flag once, so the initial read-only state
            // matches availability even if the flag never changes.
            _pulserFrequencyAvailability.IsPulserFrequencyAvailable.ValueChanged += IsPulserFrequencyAvailableOnValueChanged;
            UpdatePulserFrequencyAvailability();
        }
        #endregion

        #region methods

        /// <summary>
        /// The helper is unhooked before it is disposed. Its steps are guarded by null checks
        /// because the helper reference is cleared at the end.
        /// </summary>
        public void Dispose()
        {
            if (_pulserFrequencyAvailability?.IsPulserFrequencyAvailable != null)
            {
                _pulserFrequencyAvailability.IsPulserFrequencyAvailable.ValueChanged -= IsPulserFrequencyAvailableOnValueChanged;
            }
            _pulserFrequencyAvailability?.Dispose();
            _averagingFactors.Dispose();
            _pulseWidth.Dispose();
            _pulseWidthType.Dispose();
            _rejectionLevel.Dispose();
            _isVideoFilterEnabled.Dispose();
            _pulserFrequency.Dispose();
            _businessContextGroup = null;
            _pulserFrequencyAvailability = null;
        }

        /// <summary>
        /// Forwards the probe to the helper. Any resulting change of its flag reaches
        /// _pulserFrequency.IsReadOnly through IsPulserFrequencyAvailableOnValueChanged.
        /// </summary>
        internal void UpdateSelectedProbe(IInternalProbe configuredProbe)
        {
            _pulserFrequencyAvailability.UpdateSelectedProbe(configuredProbe);
        }

        /// <summary>
        /// The displayed level is read while the old mode is still in force. With forceUpdate, that
        /// same number is written back through the scaled value, whose setter converts it with the
        /// new mode. The business value therefore changes so that the displayed number stays the
        /// same. Without forceUpdate, the business value is kept and the displayed number changes
        /// with the mode.
        /// </summary>
        public void SetPercentageMode(double percentageMode, bool forceUpdate)
        {
            var rejectLevelValueDeviceUnitNoPercentageMode = RejectionLevel.Value;



            _percentageMode = percentageMode;



            if (forceUpdate)
            {
                _scaledRejecetionLevel.Value = rejectLevelValueDeviceUnitNoPercentageMode;
            }
        }

        #endregion

        #region utilities
        private void InitializeRejectLevel(out NumericProperty<double> rejectLevel, out BoundedValue<double> rejectLevelScaledWithPercentageMode)
        {
            Action<string> propertyHandler = DiagnosticSingleton.HandlePropertyLogging;
            var numericBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(propertyHandler, "InitializeRejectLevel");
            var conversion = new PercentageModeUnitConverter(() => _percentageMode);
            var businessRejectLevel = _businessContextGroup.RejectionLevel;
            // The getter converts the business value on each read. The setter converts back and
            // marks the write, so the echoed ValueChanged is not relayed twice.
            rejectLevelScaledWithPercentageMode = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "InitializeRejectLevel")
                .SetValue(() => conversion.Convert(businessRejectLevel.Value), value =>
                {
                    _settingRejectLevel = true;
                    businessRejectLevel.Value = conversion.ConvertBack(value);
                    _settingRejectLevel = false;
                })
                .SetFullBoundary(businessRejectLevel.Minimum, 100.0)
                .SetDelegatedResolution(() => businessRejectLevel.Resolution, (resolution) => { throw new NotSupportedException("Cannot change resolution from this wrapper."); })
                .SetUnitType(businessRejectLevel.Unit)
                .SetReadOnly(() => businessRejectLevel.IsReadOnly)
                .BuildResult("RejectionLevel_value");
            // Changes to the business level made elsewhere are relayed as a notification on the
            // scaled value, so the presented property refreshes.
            businessRejectLevel.ValueChanged += OnBusinessRejectLevelChanged;

            // Offers increments of 1, 3, 10 and 100. The property shows whole numbers and starts
            // with the step of 1.
            var predefinedRejectLevelIncrements = new PredefinedStrategy<double>(new[] { 1.0, 3.0, 10.0, 100.0 }, numericBuilder.NotificationLock);
            rejectLevel = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "InitializeRejectLevel").SetSourceValue(rejectLevelScaledWithPercentageMode)
                .SetIncrementPreDefined(predefinedRejectLevelIncrements)
                .SetDecimalDigits(0)
                .SetUnit(UnitType.None)
                .BuildResult("RejectionLevel_Property");
            rejectLevel.UpdateDebugInformation(GetType().FullName, "InitializeRejectLevel");
            rejectLevel.IncrementsChoice.Value = 1.0;
        }

        private void IsPulserFrequencyAvailableOnValueChanged(object sender, EventArgs eventArgs)
        {
            UpdatePulserFrequencyAvailability();
        }

        private void UpdatePulserFrequencyAvailability()
        {
            // An available pulser frequency is editable, and an unavailable one is read-only.
            _pulserFrequency.IsReadOnly = !_pulserFrequencyAvailability.IsPulserFrequencyAvailable.Value;
        }

        private void OnBusinessRejectLevelChanged(object sender, EventArgs e)
        {
            // Skips the event raised by this class's own setter, which the scaled value already
            // knows about.
            if (_settingRejectLevel)
            {
                return;
            }

            _scaledRejecetionLevel.NotifyValuePropertyChanged();
        }
        #endregion
    }
}
