// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    /// <summary>
    /// Builds numeric properties on a given bounded value.
    /// </summary>
    public class NumericPropertyBuilder<T> : NumericPropertyBuilderBase<T, NumericPropertyBuilder<T>>
    {
        private IBoundedValue<T> _sourceValue;
        private IUnitConverter<T> _unitConverter;
        private Action<T> _delegatedSetter;
        private IObservableValue<bool> _delegatedReadOnly;
        private bool _notifyAfterDelegatedSet;

        /// <summary>
        /// Creates the builder; <paramref name="callerName"/> tells where the properties are made.
        /// </summary>
        public NumericPropertyBuilder(string callerName = null)
            : base(null, callerName)
        {
        }

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the properties built.
        /// </summary>
        internal NumericPropertyBuilder(Action<string> logger, string callerName)
            : base(logger, callerName)
        {
        }

        /// <summary>
        /// The property built presents <paramref name="sourceValue"/>.
        /// </summary>
        public NumericPropertyBuilder<T> SetSourceValue(IBoundedValue<T> sourceValue)
        {
            _sourceValue = sourceValue;
            return this;
        }

        /// <summary>
        /// Presents the value in <paramref name="unit"/>, after converting it through <paramref name="unitConverter"/>.
        /// </summary>
        public NumericPropertyBuilder<T> SetUnit(UnitType unit, IUnitConverter<T> unitConverter)
        {
            _unitConverter = unitConverter;
            return SetUnit(unit);
        }

        /// <summary>
        /// Converts the source value through <paramref name="unitConverter"/> before presenting it.
        /// </summary>
        public NumericPropertyBuilder<T> SetUnitConverter(IUnitConverter<T> unitConverter)
        {
            _unitConverter = unitConverter;
            return this;
        }

        /// <summary>
        /// Hands the writes (in source unit) to <paramref name="setter"/> instead of the source value; with
        /// <paramref name="readOnlyAwareReset"/> the property tells its value changed after each write.
        /// </summary>
        public NumericPropertyBuilder<T> SetDelegatedSetter(Action<T> setter, bool readOnlyAwareReset = false)
        {
            return SetDelegatedSetter(setter, null, readOnlyAwareReset);
        }

        /// <summary>
        /// Hands the writes (in source unit) to <paramref name="setter"/> instead of the source value; the property is
        /// read-only while <paramref name="readOnly"/> is true (instead of following the source), and with
        /// <paramref name="readOnlyAwareReset"/> it tells its value changed after each write.
        /// </summary>
        public NumericPropertyBuilder<T> SetDelegatedSetter(Action<T> setter, IObservableValue<bool> readOnly, bool readOnlyAwareReset)
        {
            _delegatedSetter = setter;
            _delegatedReadOnly = readOnly;
            _notifyAfterDelegatedSet = readOnlyAwareReset;
            return this;
        }

        /// <summary>
        /// Makes the property built read-only (or not).
        /// </summary>
        public NumericPropertyBuilder<T> SetReadonly(bool isReadOnly = true)
        {
            return SetReadOnly(isReadOnly);
        }

        /// <summary>
        /// Builds the property.
        /// </summary>
        public NumericProperty<T> BuildResult(string debugName = null)
        {
            if (_sourceValue == null)
            {
                throw new InvalidOperationException("No source value: call SetSourceValue first.");
            }

            var property = new NumericProperty<T>(_sourceValue, NotificationLock);
            property.SetUnitConverter(_unitConverter);
            if (_delegatedSetter != null)
            {
                property.SetDelegatedSetter(_delegatedSetter, _delegatedReadOnly, _notifyAfterDelegatedSet);
            }

            return FinishNumeric(property, debugName);
        }

        /// <inheritdoc />
        protected override void ResetSettings()
        {
            base.ResetSettings();
            _sourceValue = null;
            _unitConverter = null;
            _delegatedSetter = null;
            _delegatedReadOnly = null;
            _notifyAfterDelegatedSet = false;
        }
    }
}
