using System;
using System.ComponentModel;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Tool.Property
{
    /// <summary>
    /// A value property that presents another one, its source, which can be swapped for another source;
    /// the value, color, availability and read-only state are those of the current source.
    /// </summary>
    public sealed class SwappableValueProperty<T> : IValueProperty<T>
    {
        private IValueProperty<T> _source;
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="SwappableValueProperty{T}"/> class on a first source.
        /// </summary>
        public SwappableValueProperty(IValueProperty<T> source)
        {
            source.ThrowIfNull(nameof(source));
            _source = source;
            _source.PropertyChanged += OnSourcePropertyChanged;
        }

        /// <summary>
        /// Raised when a property of the current source changed, or when the source was swapped.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the value of the current source.
        /// </summary>
        public T Value
        {
            get { return _source.Value; }
            set { _source.Value = value; }
        }

        /// <summary>
        /// Gets the color of the current source.
        /// </summary>
        public Color Color => _source.Color;

        /// <summary>
        /// Gets a value indicating whether the current source is available.
        /// </summary>
        public bool IsAvailable => _source.IsAvailable;

        /// <summary>
        /// Gets a value indicating whether the current source is read-only.
        /// </summary>
        public bool IsReadOnly => _source.IsReadOnly;

        /// <summary>
        /// Presents another source; tells the listeners of the change when the value differs, or always when forced.
        /// </summary>
        public void SwapSource(IValueProperty<T> source, bool forceUpdate = false)
        {
            source.ThrowIfNull(nameof(source));
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(SwappableValueProperty<T>));
            }

            if (ReferenceEquals(source, _source) && !forceUpdate)
            {
                return;
            }

            bool valueChanged = !Equals(_source.Value, source.Value);
            _source.PropertyChanged -= OnSourcePropertyChanged;
            _source = source;
            _source.PropertyChanged += OnSourcePropertyChanged;

            if (valueChanged || forceUpdate)
            {
                RaisePropertyChanged(nameof(Value));
            }

            RaisePropertyChanged(nameof(Color));
            RaisePropertyChanged(nameof(IsAvailable));
            RaisePropertyChanged(nameof(IsReadOnly));
        }

        /// <summary>
        /// Stops presenting the source (the source itself is not disposed: it belongs to its owner).
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _source.PropertyChanged -= OnSourcePropertyChanged;
            PropertyChanged = null;
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
