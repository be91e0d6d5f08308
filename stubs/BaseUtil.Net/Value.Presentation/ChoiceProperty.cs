// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// Presents a choice value: offers its available values and rejects a value outside them.
    /// </summary>
    public class ChoiceProperty<T> : ValuePresenterProperty<T>, IChoiceProperty<T>
    {
        private static readonly IObservableReadOnlyList<T> NoValues = new ObservableList<T>();

        private IChoiceValue<T> _choiceValue;

        /// <summary>
        /// Creates the property on <paramref name="choiceValue"/>.
        /// </summary>
        public ChoiceProperty(IChoiceValue<T> choiceValue, INotificationLock notificationLock = null)
            : base(notificationLock)
        {
            ChoiceValue = choiceValue;
        }

        /// <summary>
        /// The choice presented; setting another one makes the property follow it.
        /// </summary>
        public IChoiceValue<T> ChoiceValue
        {
            get
            {
                return _choiceValue;
            }
            set
            {
                if (ReferenceEquals(_choiceValue, value))
                {
                    return;
                }

                if (_choiceValue != null)
                {
                    _choiceValue.PropertyChanged -= OnSourcePropertyChanged;
                }

                _choiceValue = value;
                if (_choiceValue != null)
                {
                    _choiceValue.PropertyChanged += OnSourcePropertyChanged;
                }

                RaiseAll();
            }
        }

        /// <inheritdoc />
        public IObservableReadOnlyList<T> AvailableValues => _choiceValue?.AvailableValues ?? NoValues;

        /// <inheritdoc />
        public bool IsEmpty => AvailableValues.Count == 0;

        /// <inheritdoc />
        public UnitType Unit => _choiceValue?.Unit ?? UnitType.None;

        /// <inheritdoc />
        protected override bool IsSourceReadOnly => _choiceValue != null && _choiceValue.IsReadOnly;

        /// <inheritdoc />
        public void SelectFirst()
        {
            if (!IsEmpty)
            {
                Value = AvailableValues[0];
            }
        }

        /// <inheritdoc />
        public void SelectLast()
        {
            if (!IsEmpty)
            {
                Value = AvailableValues[AvailableValues.Count - 1];
            }
        }

        /// <inheritdoc />
        public void SelectNext()
        {
            var index = IndexOfValue();
            if (index >= 0 && index < AvailableValues.Count - 1)
            {
                Value = AvailableValues[index + 1];
            }
        }

        /// <inheritdoc />
        public void SelectPrevious()
        {
            var index = IndexOfValue();
            if (index > 0)
            {
                Value = AvailableValues[index - 1];
            }
        }

        /// <inheritdoc />
        protected override T ReadValue()
        {
            return _choiceValue == null ? default(T) : _choiceValue.Value;
        }

        /// <summary>
        /// Writes the value to the choice: null picks the first available value, a value outside them is rejected
        /// (a <see cref="ChoiceValue{T}"/> source checks this itself).
        /// </summary>
        protected override void WriteValue(T value)
        {
            if (_choiceValue == null)
            {
                return;
            }

            var comparer = EqualityComparer<T>.Default;
            if (value == null && !IsEmpty)
            {
                value = AvailableValues[0];
            }
            else if (value != null && !(_choiceValue is ChoiceValue<T>) && !AvailableValues.Any(item => comparer.Equals(item, value)))
            {
                throw new ArgumentException($"The value '{value}' is not among the available values of '{DebugInformation?.DebugName}'.", nameof(value));
            }

            if (_choiceValue is ObservableValue<T> observableValue)
            {
                observableValue.SetValue(value);
            }
            else
            {
                _choiceValue.Value = value;
            }
        }

        /// <inheritdoc />
        protected override void RaiseAll()
        {
            base.RaiseAll();
            RaisePropertyChanged(nameof(AvailableValues));
            RaisePropertyChanged(nameof(IsEmpty));
            RaisePropertyChanged(nameof(Unit));
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing && _choiceValue != null)
            {
                _choiceValue.PropertyChanged -= OnSourcePropertyChanged;
            }

            base.Dispose(disposing);
        }

        private int IndexOfValue()
        {
            var comparer = EqualityComparer<T>.Default;
            var current = Value;
            for (var i = 0; i < AvailableValues.Count; i++)
            {
                if (comparer.Equals(AvailableValues[i], current))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
