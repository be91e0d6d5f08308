namespace Minoza.Model.Probe
{
    using System;
    using System.ComponentModel;

    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Utilities;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Presentation;

    using Minoza.BusinessCore.Mechanical;
    using Minoza.Model.Playback;
    using Minoza.Model.Tool;

    /// <summary>
    /// Called for Wedges and Transducers.
    /// </summary>
    public sealed class MechanicalSettings : IInternalMechanicalSettings
    {
        #region Public and internal properties

        /// <summary>
        /// Read-only flag derived from the skew angle; it is only ever written by
        /// OnSkewAngleChanged, never by callers.
        /// </summary>
        private readonly ValueProperty<bool> _isProbeIndexAxisOriented;

        private readonly IPlaybackCommandManager _playbackCommandManager;

        private NumericProperty<double> _skewAngle;

        private NumericProperty<double> _scanOffset;

        private NumericProperty<double> _indexOffset;

        private bool _hasReceiver;

        private IProbePositioning _probePositioning;

        /// <summary>
        /// Gets or sets the ProbePositioning.
        /// Setting it updates the source values
        /// and read-only states of <see cref="SkewAngle"/>,
        /// <see cref="ScanOffset"/>
        /// and <see cref="IndexOffset"/>.
        /// </summary>
        public IProbePositioning ProbePositioning
        {
            get { return _probePositioning; }
            set
            {
                // The field must be assigned before UpdateProperties, which reads it. A null value
                // makes UpdateProperties throw. The existing properties are rebound, not
                // recreated, so their subscriptions and increment setup stay.
                _probePositioning = value;
                this.UpdateProperties();
            }
        }

        /// <summary>
        /// Gets the skew angle in degrees.
        /// </summary>
        public INumericProperty<double> SkewAngle
        {
            get { return _skewAngle; }
        }

        /// <summary>
        /// Gets the scan offset.
        /// </summary>
        public INumericProperty<double> ScanOffset
        {
            get { return _scanOffset; }
        }

        /// <summary>
        /// Gets the index offset.
        /// </summary>
        public INumericProperty<double> IndexOffset
        {
            get { return _indexOffset; }
        }

        /// <summary>
        /// Gets the flag indicating if probe index axis
        /// is orthogonal (90 degrees rotation)
        /// compared to part index axis.
        /// </summary>
        public IValueProperty<bool> IsProbeIndexAxisOriented
        {
            get { return _isProbeIndexAxisOriented; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the MechanicalSettings class.
        /// Sets <paramref name="probePositioning"/> to <see cref="ProbePositioning"/>.
        /// Calls <see cref="InitializeNumericProperties"/>.
        /// </summary>
        /// <param name="probePositioning">The probe positioning.</param>
        /// <param name="playbackCommandManager">The playback command manager.</param>
        internal MechanicalSettings(
            IProbePositioning probePositioning,
            IPlaybackCommandManager playbackCommandManager)
        {
            _probePositioning = probePositioning;
            _playbackCommandManager = playbackCommandManager;
            this.InitializeProperties();
            // Starts as true whatever the current skew; it follows the skew only after the first
            // Value change notification.
            _isProbeIndexAxisOriented = CreateIsProbeIndexAxisOrientedProperty(true);

            // Subscribed only after both _skewAngle and _isProbeIndexAxisOriented exist, because
            // the handler writes the flag.
            _skewAngle.PropertyChanged += this.OnSkewAngleChanged;
        }

        #endregion

        #region Public and internal methods

        /// <summary>
        /// Sets the IndexOffset value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetIndexOffset(double value)
        {
            // Writes the source value directly, bypassing the delegated setter, so the value must
            // already be in the source unit and no playback command is issued here.
            _probePositioning.IndexOffset.Value = value;
        }

        /// <summary>
        /// Sets the ScanOffset value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetScanOffset(double value)
        {
            _probePositioning.ScanOffset.Value = value;
        }

        /// <summary>
        /// Sets the SkewAngle value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetSkewAngle(double value)
        {
            _probePositioning.Skew.Value = value;
        }

        /// <summary>
        /// Updates the properties when the IsFormationTotalFocusingMethod flag changes.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetIsFormationTotalFocusingMethod(bool value)
        {
            UpdateProperties();
        }

        /// <summary>
        /// Sets the probe assembly with receiver and offsets are centered flags.
        /// </summary>
        /// <param name="hasReceiver">True if the probe has its receiver.</param>
        /// <param name="isCentered">True if the probe is centered.</param>
        public void SetProbeAssemblyState(bool hasReceiver, bool isCentered)
        {
            _hasReceiver = hasReceiver;
            UpdateProperties();
        }
        
        /// <summary>
        /// Updates the <see cref="SkewAngle"/>, <see cref="ScanOffset"/> and <see cref="IndexOffset"/> property.
        /// </summary>
        private void UpdateProperties()
        {
            // Rebinds the three properties to the current positioning. Skew and index offset
            // become read-only when a receiver is set; scan offset keeps its read-only state.
            _skewAngle.BoundedValue = _probePositioning.Skew;
            _skewAngle.IsReadOnly = _hasReceiver;

            _scanOffset.BoundedValue = _probePositioning.ScanOffset;

            _indexOffset.BoundedValue = _probePositioning.IndexOffset;
            _indexOffset.IsReadOnly = _hasReceiver;
        }

        private void OnSkewAngleChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Value changes affect the flag; other property notifications are ignored.
            if (e.PropertyName != "Value")
            {
                return;
            }

            double currentSkewAngleValue = _skewAngle.Value;
            // Half-open ranges in degrees: 45, 90 and 270 give true; 0, 135, 180 and 315 give
            // false. Values outside 0 to 360, such as -90 or 400, always give false.
            bool isProbeIndexAxisOrientedValue = (currentSkewAngleValue >= 45 && currentSkewAngleValue < 135)
                                                 || (currentSkewAngleValue >= 225 && currentSkewAngleValue < 315);
            _isProbeIndexAxisOriented.SetValue(isProbeIndexAxisOrientedValue);
        }
        
        private static NumericProperty<double> CreateSkewAngleProperty(
            IBoundedValue<double> sourceValue,
            Action<double> setValueAction)
        {
            // Skew are not choosen according to unit but are realtive to each other
            // due to fact they are degrees
            double[] preDefinedIncrements = new[] { 1.0, 10.0, 100.0 };

            var skewAngleProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                .SetSourceValue(sourceValue)
                .SetIncrementPreDefined(preDefinedIncrements)
                .SetDecimalDigits(1)
                .SetDelegatedSetter(setValueAction)
                .BuildResult("SkewAngle");

            // The value 10 matches an entry of preDefinedIncrements above.
            skewAngleProperty.IncrementsChoice.Value = 10;

            return skewAngleProperty;
        }

        private static NumericProperty<double> CreateOffsetProperty(
            IBoundedValue<double> sourceValue,
            Action<double> setValueAction)
        {
            // Offsets are the same for coarse choices for inch and mm. They own value for fine choice.
            var preDefinedCoarseIncrementsInMillimeter = new[] { 0.01, 0.1, 1.0, 5.0 };
            var preDefinedFineIncrementsInMillimeter = new[] { 0.001, 0.01, 0.05, 0.125 };
            // Distance uses the coarse increments with default 1.0 and 2 decimal digits;
            // DistanceFine uses the fine ones with default 0.125 and 3 digits. The displayed unit
            // is taken from the global distance unit choice when the property is built.
            return PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                .SetSourceValue(sourceValue)
                .AddUnitParameters(UnitType.Distance, preDefinedCoarseIncrementsInMillimeter, 1.0, 2)
                .AddUnitParameters(UnitType.DistanceFine, preDefinedFineIncrementsInMillimeter, 0.125, 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .SetDelegatedSetter(setValueAction)
                .BuildResult();
        }

        private void InitializeProperties()
        {
            this.InitializeNumericProperties();
        }

        private void InitializeNumericProperties()
        {
            _skewAngle = CreateSkewAngleProperty(
                _probePositioning.Skew,
                this.InternalSetSkewAngle);
            _skewAngle.UpdateDebugInformation(this.GetType().FullName, "InitializeNumericProperties");

            _scanOffset = CreateOffsetProperty(
                _probePositioning.ScanOffset,
                this.InternalSetScanOffset);
            _scanOffset.DebugInformation.DebugName = "ScanOffset";
            _scanOffset.DebugInformation.NameSpace = this.GetType().FullName;

            _indexOffset = CreateOffsetProperty(
                _probePositioning.IndexOffset,
                this.InternalSetIndexOffset);
            _indexOffset.DebugInformation.DebugName = "IndexOffset";
            _indexOffset.DebugInformation.NameSpace = this.GetType().FullName;
        }
        
        private void InternalSetSkewAngle(double skewAngle)
        {
            // Converts from the displayed unit to the source unit; with 1 inch displayed and a
            // millimeter source, 25.4 is stored.
            _probePositioning.Skew.Value = UnitUtils.Convert(
                skewAngle,
                _skewAngle.Unit,
                _probePositioning.Skew.Unit);

            // A skew change only replays at the current data cursor, while offset changes also
            // replay all minimum thickness readings.
            _playbackCommandManager.PlayAtCurrentDataCursor();
        }

        private void InternalSetScanOffset(double scanOffset)
        {
            _probePositioning.ScanOffset.Value = UnitUtils.Convert(
                scanOffset,
                _scanOffset.Unit,
                _probePositioning.ScanOffset.Unit);

            // The full replay with minimum thickness readings runs before the replay at the
            // current cursor.
            _playbackCommandManager.PlayAllWithMinimumThicknessReadings();
            _playbackCommandManager.PlayAtCurrentDataCursor();
        }

        private void InternalSetIndexOffset(double indexOffset)
        {
            _probePositioning.IndexOffset.Value = UnitUtils.Convert(
                indexOffset,
                _indexOffset.Unit,
                _probePositioning.IndexOffset.Unit);

            _playbackCommandManager.PlayAllWithMinimumThicknessReadings();
            _playbackCommandManager.PlayAtCurrentDataCursor();
        }

        private ValueProperty<bool> CreateIsProbeIndexAxisOrientedProperty(bool isProbeIndexAxisOrientedValue)
        {
            return PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>()
                .SetValue(isProbeIndexAxisOrientedValue)
                .SetReadOnly(true)
                .BuildResult("IsProbeIndexAxisOriented");
        }

        public void Dispose()
        {
            // Unsubscribed before the properties are disposed, so the handler no longer writes
            // into _isProbeIndexAxisOriented.
            _skewAngle.PropertyChanged -= this.OnSkewAngleChanged;

            _isProbeIndexAxisOriented.Dispose();
            _skewAngle?.Dispose();
            _scanOffset?.Dispose();
            _indexOffset?.Dispose();
        }

        #endregion
    }
}
