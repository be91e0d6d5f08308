// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    /// <summary>
    /// Builds convertible choice properties: a choice of <typeparamref name="TSource"/> values presented as
    /// <typeparamref name="TTarget"/> values.
    /// </summary>
    public class ConvertibleChoicePropertyBuilder<TSource, TTarget> : PropertyBuilderBase<TTarget, ConvertibleChoicePropertyBuilder<TSource, TTarget>>
    {
        private IChoiceValue<TSource> _sourceValue;
        private IConverter<TTarget, TSource> _converter;

        /// <summary>
        /// Creates the builder; <paramref name="callerName"/> tells where the properties are made.
        /// </summary>
        public ConvertibleChoicePropertyBuilder(string callerName = null)
            : base(null, callerName)
        {
        }

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the properties built.
        /// </summary>
        internal ConvertibleChoicePropertyBuilder(Action<string> logger, string callerName)
            : base(logger, callerName)
        {
        }

        /// <summary>
        /// The property built presents <paramref name="sourceValue"/>.
        /// </summary>
        public ConvertibleChoicePropertyBuilder<TSource, TTarget> SetSourceValue(IChoiceValue<TSource> sourceValue)
        {
            _sourceValue = sourceValue;
            return this;
        }

        /// <summary>
        /// The converter from presented values to source values (<c>Convert</c>) and back (<c>ConvertBack</c>).
        /// </summary>
        public ConvertibleChoicePropertyBuilder<TSource, TTarget> SetConverter(IConverter<TTarget, TSource> converter)
        {
            _converter = converter;
            return this;
        }

        /// <summary>
        /// Makes the property built read-only (or not).
        /// </summary>
        public ConvertibleChoicePropertyBuilder<TSource, TTarget> SetReadonly(bool isReadOnly = true)
        {
            return SetReadOnly(isReadOnly);
        }

        /// <summary>
        /// Builds the property.
        /// </summary>
        public ConvertibleChoiceProperty<TSource, TTarget> BuildResult(string debugName = null)
        {
            if (_sourceValue == null || _converter == null)
            {
                throw new InvalidOperationException("No source value or no converter: call SetSourceValue and SetConverter first.");
            }

            return Finish(new ConvertibleChoiceProperty<TSource, TTarget>(_sourceValue, _converter, NotificationLock), debugName);
        }

        /// <inheritdoc />
        protected override void ResetSettings()
        {
            _sourceValue = null;
            _converter = null;
        }
    }
}
