// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    /// <summary>
    /// Builds numeric properties over a bounded value of their own.
    /// </summary>
    public class LocalNumericPropertyBuilder<T> : NumericPropertyBuilderBase<T, LocalNumericPropertyBuilder<T>>
    {
        private T _value;
        private Boundary<T> _boundary;
        private Resolution<T> _resolution;
        private UnitType? _valueUnit;

        /// <summary>
        /// Creates the builder; <paramref name="callerName"/> tells where the properties are made.
        /// </summary>
        public LocalNumericPropertyBuilder(string callerName = null)
            : base(null, callerName)
        {
        }

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the properties built.
        /// </summary>
        internal LocalNumericPropertyBuilder(Action<string> logger, string callerName)
            : base(logger, callerName)
        {
        }

        /// <summary>
        /// The first value of the property built.
        /// </summary>
        public LocalNumericPropertyBuilder<T> SetValue(T value)
        {
            _value = value;
            return this;
        }

        /// <summary>
        /// Keeps the value within [<paramref name="minimum"/>, <paramref name="maximum"/>].
        /// </summary>
        public LocalNumericPropertyBuilder<T> SetBoundary(T minimum, T maximum)
        {
            _boundary = new FullBoundary<T>(minimum, maximum);
            return this;
        }

        /// <summary>
        /// Keeps the value within the bounds <paramref name="minimumGetter"/> and <paramref name="maximumGetter"/> give
        /// when asked.
        /// </summary>
        public LocalNumericPropertyBuilder<T> SetBoundary(Func<T> minimumGetter, Func<T> maximumGetter)
        {
            _boundary = new FullBoundaryDelegated<T>(minimumGetter, maximumGetter);
            return this;
        }

        /// <summary>
        /// Keeps the value on multiples of <paramref name="resolution"/>.
        /// </summary>
        public LocalNumericPropertyBuilder<T> SetResolution(T resolution)
        {
            _resolution = new FixedResolution<T>(resolution);
            return this;
        }

        /// <summary>
        /// Keeps the value in <paramref name="valueUnit"/> and presents it in the unit held by
        /// <paramref name="presentedUnit"/>, following its changes.
        /// </summary>
        public LocalNumericPropertyBuilder<T> SetUnit(UnitType valueUnit, IObservableValue<UnitType> presentedUnit)
        {
            _valueUnit = valueUnit;
            return SetUnit(presentedUnit);
        }

        /// <summary>
        /// Runs <paramref name="callback"/> (new value, previous value) after the value was changed through the
        /// property built.
        /// </summary>
        public LocalNumericPropertyBuilder<T> SetCallback(Action<T, T> callback)
        {
            SetCallbackCore(callback);
            return this;
        }

        /// <summary>
        /// Builds the property and its value.
        /// </summary>
        public NumericProperty<T> BuildResult(string debugName = null)
        {
            var unit = _valueUnit ?? PresentedUnit ?? UnitType.None;
            var value = new BoundedValue<T>(_boundary ?? new UnlimitedBoundary<T>(), _resolution ?? new UnlimitedResolution<T>(),
                new LocalValueAccessor<T>(), null, unit, new DebugInformation { DebugName = debugName }, NotificationLock);
            value.SetValue(_value);
            var property = new NumericProperty<T>(value, NotificationLock) { OwnedSource = value };
            return FinishNumeric(property, debugName);
        }

        /// <inheritdoc />
        protected override void ResetSettings()
        {
            base.ResetSettings();
            _value = default(T);
            _boundary = null;
            _resolution = null;
            _valueUnit = null;
        }
    }
}
