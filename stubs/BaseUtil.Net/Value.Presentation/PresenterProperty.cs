// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.ComponentModel;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// What every presented property has: change notifications through a notification lock, colour, availability,
    /// read-only state (own, of the source, or of an outside flag) and diagnostics.
    /// </summary>
    public abstract class PresenterProperty : IPresenterProperty, IDisposable
    {
        private readonly PropertyChangedLockable _lockable;
        private IObservableValue<bool> _externalReadOnly;
        private Color _color;
        private bool _isReadOnly;
        private bool _isAvailable = true;
        private bool _disposed;

        /// <summary>
        /// Creates the property; its notifications go through <paramref name="notificationLock"/> (at once when null).
        /// </summary>
        protected PresenterProperty(INotificationLock notificationLock)
        {
            _lockable = new PropertyChangedLockable(this, notificationLock);
            DebugInformation = new DebugInformation();
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _lockable.PropertyChanged += value; }
            remove { _lockable.PropertyChanged -= value; }
        }

        /// <summary>
        /// The colour the property is shown with.
        /// </summary>
        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                if (_color == value)
                {
                    return;
                }

                _color = value;
                RaisePropertyChanged(nameof(Color));
            }
        }

        /// <summary>
        /// Whether the property can be used now: it was not made unavailable and it is not read-only.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return _isAvailable && !IsReadOnly;
            }
            set
            {
                if (_isAvailable == value)
                {
                    return;
                }

                _isAvailable = value;
                RaisePropertyChanged(nameof(IsAvailable));
            }
        }

        /// <summary>
        /// Whether the value cannot be set: set so here, or its source or the outside read-only flag says so.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly || IsSourceReadOnly || (_externalReadOnly != null && _externalReadOnly.Value);
            }
            set
            {
                if (_isReadOnly == value)
                {
                    return;
                }

                _isReadOnly = value;
                RaiseReadOnlyChanged();
            }
        }

        /// <inheritdoc />
        public DebugInformation DebugInformation { get; set; }

        /// <summary>
        /// Where the sets through the property are logged (nowhere when null).
        /// </summary>
        internal Action<string> Logger { get; set; }

        /// <summary>
        /// A source made for this property alone, released with it.
        /// </summary>
        internal IDisposable OwnedSource { get; set; }

        /// <summary>
        /// Whether the source of the value is read-only.
        /// </summary>
        protected abstract bool IsSourceReadOnly { get; }

        /// <summary>
        /// Records where the property was made.
        /// </summary>
        public void UpdateDebugInformation(string nameSpace, string methodName = null)
        {
            DebugInformation = DebugInformation ?? new DebugInformation();
            DebugInformation.NameSpace = nameSpace;
            DebugInformation.MethodName = methodName;
        }

        /// <summary>
        /// Stops following the sources and releases the source made for this property.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // A property being disposed tells no one of changes any more (its source and converter are let go of).
            _disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Makes the property read-only while <paramref name="externalReadOnly"/> is true.
        /// </summary>
        internal void SetExternalReadOnly(IObservableValue<bool> externalReadOnly)
        {
            if (_externalReadOnly != null)
            {
                _externalReadOnly.ValueChanged -= OnExternalReadOnlyChanged;
            }

            _externalReadOnly = externalReadOnly;
            if (_externalReadOnly != null)
            {
                _externalReadOnly.ValueChanged += OnExternalReadOnlyChanged;
            }
        }

        /// <summary>
        /// Stops following the sources and releases the source made for this property.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                SetExternalReadOnly(null);
                OwnedSource?.Dispose();
                OwnedSource = null;
            }
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for <paramref name="propertyName"/> through the notification lock.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (!_disposed)
            {
                _lockable.RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Tells that the read-only state (and so the availability) changed.
        /// </summary>
        protected void RaiseReadOnlyChanged()
        {
            RaisePropertyChanged(nameof(IsReadOnly));
            RaisePropertyChanged(nameof(IsAvailable));
        }

        /// <summary>
        /// Tells what changes in this property when its source raised <paramref name="e"/>: the read-only state, or
        /// the property of the same name, or everything.
        /// </summary>
        protected virtual void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IsReadOnly):
                    RaiseReadOnlyChanged();
                    break;
                case null:
                case "":
                    RaiseAll();
                    break;
                default:
                    RaisePropertyChanged(e.PropertyName);
                    break;
            }
        }

        /// <summary>
        /// Tells that everything may have changed (after the source was swapped).
        /// </summary>
        protected virtual void RaiseAll()
        {
            RaiseReadOnlyChanged();
            RaisePropertyChanged(nameof(Color));
        }

        private void OnExternalReadOnlyChanged(object sender, EventArgs e)
        {
            RaiseReadOnlyChanged();
        }
    }
}
