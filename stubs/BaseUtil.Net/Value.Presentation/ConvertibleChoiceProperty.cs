// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// Presents a choice of <typeparamref name="TSource"/> values as a choice of <typeparamref name="TTarget"/> values,
    /// converting each value (and each available value) through a converter.
    /// </summary>
    public class ConvertibleChoiceProperty<TSource, TTarget> : ValuePresenterProperty<TTarget>, IChoiceProperty<TTarget>
    {
        private readonly LocalObservableList<TTarget> _availableValues;
        private readonly IConverter<TTarget, TSource> _converter;
        private IChoiceValue<TSource> _choiceValue;

        /// <summary>
        /// Creates the property on <paramref name="choiceValue"/>; <paramref name="converter"/> converts presented
        /// values into source values (<c>Convert</c>) and back (<c>ConvertBack</c>).
        /// </summary>
        public ConvertibleChoiceProperty(IChoiceValue<TSource> choiceValue, IConverter<TTarget, TSource> converter, INotificationLock notificationLock = null)
            : base(notificationLock)
        {
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));
            _availableValues = new LocalObservableList<TTarget>(notificationLock);
            ChoiceValue = choiceValue;
        }

        /// <summary>
        /// The source choice; setting another one makes the property follow it.
        /// </summary>
        public IChoiceValue<TSource> ChoiceValue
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
                    _choiceValue.AvailableValues.CollectionChanged -= OnSourceAvailableValuesChanged;
                }

                _choiceValue = value;
                if (_choiceValue != null)
                {
                    _choiceValue.PropertyChanged += OnSourcePropertyChanged;
                    _choiceValue.AvailableValues.CollectionChanged += OnSourceAvailableValuesChanged;
                }

                UpdateAvailableValues();
                RaiseAll();
            }
        }

        /// <summary>
        /// The available source values, converted.
        /// </summary>
        public IObservableReadOnlyList<TTarget> AvailableValues => _availableValues;

        /// <inheritdoc />
        public bool IsEmpty => _availableValues.Count == 0;

        /// <inheritdoc />
        public UnitType Unit => _choiceValue?.Unit ?? UnitType.None;

        /// <inheritdoc />
        protected override bool IsSourceReadOnly => _choiceValue != null && _choiceValue.IsReadOnly;

        /// <inheritdoc />
        public void SelectFirst()
        {
            if (!IsEmpty)
            {
                Value = _availableValues[0];
            }
        }

        /// <inheritdoc />
        public void SelectLast()
        {
            if (!IsEmpty)
            {
                Value = _availableValues[_availableValues.Count - 1];
            }
        }

        /// <inheritdoc />
        public void SelectNext()
        {
            var index = _availableValues.IndexOf(Value);
            if (index >= 0 && index < _availableValues.Count - 1)
            {
                Value = _availableValues[index + 1];
            }
        }

        /// <inheritdoc />
        public void SelectPrevious()
        {
            var index = _availableValues.IndexOf(Value);
            if (index > 0)
            {
                Value = _availableValues[index - 1];
            }
        }

        /// <inheritdoc />
        protected override TTarget ReadValue()
        {
            return _choiceValue == null ? default(TTarget) : _converter.ConvertBack(_choiceValue.Value);
        }

        /// <summary>
        /// Converts the value and writes it to the source: a value outside the available ones is rejected.
        /// </summary>
        protected override void WriteValue(TTarget value)
        {
            if (_choiceValue == null)
            {
                return;
            }

            if (value == null && !IsEmpty)
            {
                value = _availableValues[0];
            }
            else if (!_availableValues.Contains(value))
            {
                throw new ArgumentException($"The value '{value}' is not among the available values of '{DebugInformation?.DebugName}'.", nameof(value));
            }

            var sourceValue = _converter.Convert(value);
            if (_choiceValue is ObservableValue<TSource> observableValue)
            {
                observableValue.SetValue(sourceValue);
            }
            else
            {
                _choiceValue.Value = sourceValue;
            }
        }

        /// <inheritdoc />
        protected override void RaiseAll()
        {
            base.RaiseAll();
            RaisePropertyChanged(nameof(IsEmpty));
            RaisePropertyChanged(nameof(Unit));
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_choiceValue != null)
                {
                    _choiceValue.PropertyChanged -= OnSourcePropertyChanged;
                    _choiceValue.AvailableValues.CollectionChanged -= OnSourceAvailableValuesChanged;
                }

                _availableValues.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnSourceAvailableValuesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateAvailableValues();
            RaisePropertyChanged(nameof(IsEmpty));
        }

        private void UpdateAvailableValues()
        {
            var converted = new List<TTarget>();
            if (_choiceValue != null)
            {
                foreach (var item in _choiceValue.AvailableValues)
                {
                    try
                    {
                        converted.Add(_converter.ConvertBack(item));
                    }
                    catch (Exception exception) when (exception is ArgumentException || exception is NotSupportedException || exception is InvalidOperationException || exception is KeyNotFoundException)
                    {
                        // A source value with no presented counterpart is not offered.
                    }
                }
            }

            if (!converted.SequenceEqual(_availableValues))
            {
                _availableValues.Swap(converted);
            }
        }
    }
}
