// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    /// <summary>
    /// Builds value properties on a given observable value.
    /// </summary>
    public class ValuePropertyBuilder<T> : PropertyBuilderBase<T, ValuePropertyBuilder<T>>
    {
        private IObservableValue<T> _sourceValue;
        private IValueConverter<T> _converter;

        /// <summary>
        /// Creates the builder; <paramref name="callerName"/> tells where the properties are made.
        /// </summary>
        public ValuePropertyBuilder(string callerName = null)
            : base(null, callerName)
        {
        }

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the properties built.
        /// </summary>
        internal ValuePropertyBuilder(Action<string> logger, string callerName)
            : base(logger, callerName)
        {
        }

        /// <summary>
        /// The property built presents <paramref name="sourceValue"/>.
        /// </summary>
        public ValuePropertyBuilder<T> SetSourceValue(IObservableValue<T> sourceValue)
        {
            _sourceValue = sourceValue;
            return this;
        }

        /// <summary>
        /// The property built presents the source value through <paramref name="converter"/>.
        /// </summary>
        public ValuePropertyBuilder<T> SetConverter(IValueConverter<T> converter)
        {
            _converter = converter;
            return this;
        }

        /// <summary>
        /// Builds the property.
        /// </summary>
        public ValueProperty<T> BuildResult(string debugName = null)
        {
            if (_sourceValue == null)
            {
                throw new InvalidOperationException("No source value: call SetSourceValue first.");
            }

            var property = new ValueProperty<T>(_sourceValue, NotificationLock);
            property.SetConverter(_converter);
            return Finish(property, debugName);
        }

        /// <inheritdoc />
        protected override void ResetSettings()
        {
            _sourceValue = null;
            _converter = null;
        }
    }
}
