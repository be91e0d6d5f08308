// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// An observable value taken among available values: a value outside them is rejected, a null value picks the
    /// first one, and when the available values change the value moves to the one the fallback handler picks (else
    /// the first one) if it is no longer among them.
    /// </summary>
    public class ChoiceValue<T> : ObservableValue<T>, IChoiceValue<T>
    {
        private readonly bool _isUnlimited;
        private IObservableReadOnlyList<T> _availableValues;

        /// <summary>
        /// Creates the value.
        /// </summary>
        /// <param name="valueAccessor">Where the value is kept.</param>
        /// <param name="items">The available values.</param>
        /// <param name="readOnlyAccessor">Where the read-only state is kept (never read-only when null).</param>
        /// <param name="unitType">The unit of the value.</param>
        /// <param name="debugInformation">What the value is, for diagnostics.</param>
        /// <param name="isUnlimited">Whether values outside <paramref name="items"/> are accepted too.</param>
        /// <param name="notificationLock">The lock the notifications go through (raised at once when null).</param>
        public ChoiceValue(IValueAccessor<T> valueAccessor, IObservableReadOnlyList<T> items, IValueAccessor<bool> readOnlyAccessor = null,
            UnitType unitType = UnitType.None, DebugInformation debugInformation = null, bool isUnlimited = false, INotificationLock notificationLock = null)
            : base(valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock)
        {
            _isUnlimited = isUnlimited;
            _availableValues = items ?? new LocalObservableList<T>(notificationLock);
            _availableValues.CollectionChanged += OnAvailableValuesChanged;
        }

        /// <inheritdoc />
        public IObservableReadOnlyList<T> AvailableValues => _availableValues;

        /// <summary>
        /// The available values as an editable list (null when they come read-only from elsewhere).
        /// </summary>
        public ObservableList<T> Items => _availableValues as ObservableList<T>;

        /// <inheritdoc />
        public bool IsEmpty => _availableValues.Count == 0;

        /// <summary>
        /// Picks the new value when the value is no longer available (the first available value when null or when it
        /// declines).
        /// </summary>
        internal ChoiceFallBackHandler<T> FallBackHandler { get; set; }

        /// <summary>
        /// Stops following the available values.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _availableValues.CollectionChanged -= OnAvailableValuesChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The value checked against the available values: null picks the first one, one outside them is rejected.
        /// </summary>
        protected override T Adjust(T value)
        {
            if (_isUnlimited || Contains(value))
            {
                return value;
            }

            if (value == null)
            {
                return _availableValues.Count > 0 ? _availableValues[0] : value;
            }

            throw new ArgumentException($"The value '{value}' is not among the available values of '{DebugInformation?.DebugName}'.", nameof(value));
        }

        private bool Contains(T value)
        {
            var comparer = EqualityComparer<T>.Default;
            return _availableValues.Any(item => comparer.Equals(item, value));
        }

        private void OnAvailableValuesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(AvailableValues));
            RaisePropertyChanged(nameof(IsEmpty));
            if (_isUnlimited || _availableValues.Count == 0)
            {
                return;
            }

            T current;
            try
            {
                current = Value;
            }
            catch (Exception)
            {
                return;
            }

            if (!Contains(current))
            {
                var next = _availableValues[0];
                if (FallBackHandler != null && FallBackHandler(current, _availableValues, out var chosen) && (chosen == null || Contains(chosen)))
                {
                    next = chosen;
                }

                try
                {
                    SetValue(next);
                }
                catch (NotSupportedException)
                {
                    // A value read from elsewhere without setter follows its own source.
                }
            }
        }
    }
}
