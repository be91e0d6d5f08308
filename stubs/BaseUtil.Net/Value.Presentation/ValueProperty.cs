// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// Presents an observable value: reads and writes it, and tells when it changes.
    /// </summary>
    public class ValueProperty<T> : ValuePresenterProperty<T>
    {
        private IObservableValue<T> _observableValue;
        private IValueConverter<T> _converter;

        /// <summary>
        /// Creates the property on <paramref name="observableValue"/>.
        /// </summary>
        public ValueProperty(IObservableValue<T> observableValue, INotificationLock notificationLock = null)
            : base(notificationLock)
        {
            ObservableValue = observableValue;
        }

        /// <summary>
        /// The value presented; setting another one makes the property follow it.
        /// </summary>
        public IObservableValue<T> ObservableValue
        {
            get
            {
                return _observableValue;
            }
            set
            {
                if (ReferenceEquals(_observableValue, value))
                {
                    return;
                }

                if (_observableValue != null)
                {
                    _observableValue.PropertyChanged -= OnSourcePropertyChanged;
                }

                _observableValue = value;
                if (_observableValue != null)
                {
                    _observableValue.PropertyChanged += OnSourcePropertyChanged;
                }

                RaiseAll();
            }
        }

        /// <summary>
        /// Presents the source value through <paramref name="converter"/> (<c>Convert</c> to read,
        /// <c>ConvertBack</c> to write), following its changes.
        /// </summary>
        internal void SetConverter(IValueConverter<T> converter)
        {
            if (_converter != null)
            {
                _converter.Changed -= OnConverterChanged;
            }

            _converter = converter;
            if (_converter != null)
            {
                _converter.Changed += OnConverterChanged;
            }

            NotifyValuePropertyChanged();
        }

        /// <inheritdoc />
        protected override bool IsSourceReadOnly => _observableValue != null && _observableValue.IsReadOnly;

        /// <inheritdoc />
        protected override T ReadValue()
        {
            if (_observableValue == null)
            {
                return default(T);
            }

            return _converter == null ? _observableValue.Value : _converter.Convert(_observableValue.Value);
        }

        /// <inheritdoc />
        protected override void WriteValue(T value)
        {
            if (_converter != null)
            {
                value = _converter.ConvertBack(value);
            }

            if (_observableValue is ObservableValue<T> observableValue)
            {
                observableValue.SetValue(value);
            }
            else if (_observableValue != null)
            {
                _observableValue.Value = value;
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_observableValue != null)
                {
                    _observableValue.PropertyChanged -= OnSourcePropertyChanged;
                }

                SetConverter(null);
            }

            base.Dispose(disposing);
        }

        private void OnConverterChanged(object sender, EventArgs e)
        {
            NotifyValuePropertyChanged();
        }
    }
}
