// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Collections;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    /// <summary>
    /// Builds choice properties over a choice value of their own.
    /// </summary>
    public class LocalChoicePropertyBuilder<T> : PropertyBuilderBase<T, LocalChoicePropertyBuilder<T>>
    {
        private T _value;
        private IValueAccessor<T> _valueAccessor;
        private bool _releaseValueAccessor = true;
        private IEnumerable<T> _availableItems;

        /// <summary>
        /// Creates the builder; <paramref name="callerName"/> tells where the properties are made.
        /// </summary>
        public LocalChoicePropertyBuilder(string callerName = null)
            : base(null, callerName)
        {
        }

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the properties built.
        /// </summary>
        internal LocalChoicePropertyBuilder(Action<string> logger, string callerName)
            : base(logger, callerName)
        {
        }

        /// <summary>
        /// The values the property built offers: a list kept elsewhere is followed, other items are copied.
        /// </summary>
        public LocalChoicePropertyBuilder<T> SetAvailableItems(IEnumerable<T> availableItems)
        {
            _availableItems = availableItems;
            return this;
        }

        /// <summary>
        /// The first value of the property built.
        /// </summary>
        public LocalChoicePropertyBuilder<T> SetValue(T value)
        {
            _value = value;
            _valueAccessor = null;
            return this;
        }

        /// <summary>
        /// The value of the property built reads and writes through <paramref name="valueAccessor"/>, and releases it
        /// with the property if <paramref name="releaseWithValue"/>.
        /// </summary>
        public LocalChoicePropertyBuilder<T> SetValue(IValueAccessor<T> valueAccessor, bool releaseWithValue = true)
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
        public LocalChoicePropertyBuilder<T> SetCallback(Action<T, T> callback)
        {
            SetCallbackCore(callback);
            return this;
        }

        /// <summary>
        /// Builds the property and its value.
        /// </summary>
        public ChoiceProperty<T> BuildResult(string debugName = null)
        {
            var items = _availableItems as IObservableReadOnlyList<T> ?? new LocalObservableList<T>(_availableItems ?? new T[0], NotificationLock);
            var value = new ChoiceValue<T>(_valueAccessor ?? new LocalValueAccessor<T>(_value), items, null, Unit.UnitType.None, new DebugInformation { DebugName = debugName }, false, NotificationLock)
            {
                ReleaseValueAccessor = _valueAccessor == null || _releaseValueAccessor,
            };
            return Finish(new ChoiceProperty<T>(value, NotificationLock) { OwnedSource = value }, debugName);
        }

        /// <inheritdoc />
        protected override void ResetSettings()
        {
            _value = default(T);
            _availableItems = null;
            _valueAccessor = null;
            _releaseValueAccessor = true;
        }
    }
}
