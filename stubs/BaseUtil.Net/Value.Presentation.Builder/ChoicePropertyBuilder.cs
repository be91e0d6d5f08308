// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    /// <summary>
    /// Builds choice properties on a given choice value.
    /// </summary>
    public class ChoicePropertyBuilder<T> : PropertyBuilderBase<T, ChoicePropertyBuilder<T>>
    {
        private IChoiceValue<T> _sourceValue;

        /// <summary>
        /// Creates the builder; <paramref name="callerName"/> tells where the properties are made.
        /// </summary>
        public ChoicePropertyBuilder(string callerName = null)
            : base(null, callerName)
        {
        }

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the properties built.
        /// </summary>
        internal ChoicePropertyBuilder(Action<string> logger, string callerName)
            : base(logger, callerName)
        {
        }

        /// <summary>
        /// The property built presents <paramref name="sourceValue"/>.
        /// </summary>
        public ChoicePropertyBuilder<T> SetSourceValue(IChoiceValue<T> sourceValue)
        {
            _sourceValue = sourceValue;
            return this;
        }

        /// <summary>
        /// Builds the property.
        /// </summary>
        public ChoiceProperty<T> BuildResult(string debugName = null)
        {
            if (_sourceValue == null)
            {
                throw new InvalidOperationException("No source value: call SetSourceValue first.");
            }

            return Finish(new ChoiceProperty<T>(_sourceValue, NotificationLock), debugName);
        }

        /// <inheritdoc />
        protected override void ResetSettings()
        {
            _sourceValue = null;
        }
    }
}
