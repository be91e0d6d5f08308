// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    /// <summary>
    /// Builds value properties over an observable value of their own.
    /// </summary>
    public class LocalValuePropertyBuilder<T> : PropertyBuilderBase<T, LocalValuePropertyBuilder<T>>
    {
        private T _value;
        private IValueAccessor<T> _valueAccessor;
        private bool _releaseValueAccessor = true;

        /// <summary>
        /// Creates the builder; <paramref name="callerName"/> tells where the properties are made.
        /// </summary>
        public LocalValuePropertyBuilder(string callerName = null)
            : base(null, callerName)
        {
        }

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the properties built.
        /// </summary>
        internal LocalValuePropertyBuilder(Action<string> logger, string callerName)
            : base(logger, callerName)
        {
        }

        /// <summary>
        /// The first value of the property built.
        /// </summary>
        public LocalValuePropertyBuilder<T> SetValue(T value)
        {
            _value = value;
            _valueAccessor = null;
            return this;
        }

        /// <summary>
        /// The value of the property built reads and writes through <paramref name="valueAccessor"/>, and releases it
        /// with the property if <paramref name="releaseWithValue"/>.
        /// </summary>
        public LocalValuePropertyBuilder<T> SetValue(IValueAccessor<T> valueAccessor, bool releaseWithValue = true)
        {
            if (valueAccessor == null)
            {
                throw new ArgumentNullException(nameof(valueAccessor));
            }

            _valueAccessor = valueAccessor;
            _releaseValueAccessor = releaseWithValue;
            return this;
        }

        /// <summary>
        /// Runs <paramref name="callback"/> (new value, previous value) after the value was changed through the
        /// property built.
        /// </summary>
        public LocalValuePropertyBuilder<T> SetCallback(Action<T, T> callback)
        {
            SetCallbackCore(callback);
            return this;
        }

        /// <summary>
        /// Builds the property and its value.
        /// </summary>
        public ValueProperty<T> BuildResult(string debugName = null)
        {
            var value = new ObservableValue<T>(_valueAccessor ?? new LocalValueAccessor<T>(_value), null, Unit.UnitType.None, new DebugInformation { DebugName = debugName }, NotificationLock)
            {
                ReleaseValueAccessor = _valueAccessor == null || _releaseValueAccessor,
            };
            return Finish(new ValueProperty<T>(value, NotificationLock) { OwnedSource = value }, debugName);
        }

        /// <inheritdoc />
        protected override void ResetSettings()
        {
            _value = default(T);
            _valueAccessor = null;
            _releaseValueAccessor = true;
        }
    }
}
