// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Collections;

namespace BaseUtil.Net.Value.Builder
{
    /// <summary>
    /// Builds choice values over a list of their own or over a list kept elsewhere.
    /// </summary>
    public class ChoiceValueBuilder<T> : ValueBuilderBase<T, ChoiceValueBuilder<T>>
    {
        private IEnumerable<T> _localItems;
        private IObservableReadOnlyList<T> _externalItems;
        private ChoiceFallBackHandler<T> _fallBackHandler;

        /// <summary>
        /// Creates the builder; <paramref name="callerName"/> tells where the values are made.
        /// </summary>
        public ChoiceValueBuilder(string callerName = null)
            : base(null, callerName)
        {
        }

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the values built.
        /// </summary>
        internal ChoiceValueBuilder(Action<string> logger, string callerName)
            : base(logger, callerName)
        {
        }

        /// <summary>
        /// The value built offers a list of its own holding <paramref name="items"/>.
        /// </summary>
        public ChoiceValueBuilder<T> SetAvailableItemsLocal(IEnumerable<T> items)
        {
            _localItems = items ?? throw new ArgumentNullException(nameof(items));
            _externalItems = null;
            return this;
        }

        /// <summary>
        /// The value built offers <paramref name="items"/>, kept and changed elsewhere.
        /// </summary>
        public ChoiceValueBuilder<T> SetAvailableItemsExternal(IObservableReadOnlyList<T> items)
        {
            _externalItems = items ?? throw new ArgumentNullException(nameof(items));
            _localItems = null;
            return this;
        }

        /// <summary>
        /// The value built offers <paramref name="items"/>, kept and changed elsewhere.
        /// </summary>
        public ChoiceValueBuilder<T> SetAvailableItemsExternalReadOnly(IObservableReadOnlyList<T> items)
        {
            return SetAvailableItemsExternal(items);
        }

        /// <summary>
        /// When the value is no longer among the available values, <paramref name="fallBackHandler"/> picks the new one.
        /// </summary>
        public ChoiceValueBuilder<T> SetFallBackHandlerDelegated(ChoiceFallBackHandler<T> fallBackHandler)
        {
            _fallBackHandler = fallBackHandler;
            return this;
        }

        /// <summary>
        /// Builds the value.
        /// </summary>
        public ChoiceValue<T> BuildResult(string debugName = null)
        {
            var items = _externalItems ?? new LocalObservableList<T>(_localItems ?? new T[0], NotificationLock);
            var value = new ChoiceValue<T>(CreateValueAccessor(), items, CreateReadOnlyAccessor(), Unit, CreateDebugInformation(debugName),
                false, NotificationLock)
            {
                FallBackHandler = _fallBackHandler,
            };
            return Finish(value);
        }

        /// <inheritdoc />
        protected override void ResetSettings()
        {
            _localItems = null;
            _externalItems = null;
            _fallBackHandler = null;
        }
    }
}
