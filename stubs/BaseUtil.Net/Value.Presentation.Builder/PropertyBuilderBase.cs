// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    /// <summary>
    /// What the property builders share: read-only state (own or outside), colour, the callback run after a set
    /// and the notification lock of the properties built. <see cref="Reset"/> forgets all but the lock.
    /// </summary>
    public abstract class PropertyBuilderBase<T, TBuilder>
        where TBuilder : PropertyBuilderBase<T, TBuilder>
    {
        private readonly Action<string> _logger;
        private readonly string _callerName;
        private IObservableValue<bool> _externalReadOnly;
        private Action _valueChangedCallback;
        private Action<T, T> _callback;
        private Color? _color;
        private bool _isReadOnly;

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the properties built.
        /// </summary>
        protected PropertyBuilderBase(Action<string> logger, string callerName)
        {
            _logger = logger;
            _callerName = callerName;
        }

        /// <summary>
        /// The lock the notifications of the properties built go through (raised at once when null).
        /// </summary>
        public INotificationLock NotificationLock { get; set; }

        /// <summary>
        /// Forgets the settings (not the notification lock) to build another property.
        /// </summary>
        public TBuilder Reset()
        {
            _externalReadOnly = null;
            _valueChangedCallback = null;
            _callback = null;
            _color = null;
            _isReadOnly = false;
            ResetSettings();
            return (TBuilder)this;
        }

        /// <summary>
        /// Makes the property built read-only (or not).
        /// </summary>
        public TBuilder SetReadOnly(bool isReadOnly = true)
        {
            _isReadOnly = isReadOnly;
            return (TBuilder)this;
        }

        /// <summary>
        /// Makes the property built read-only while <paramref name="externalReadOnly"/> is true.
        /// </summary>
        public TBuilder SetExternalReadOnly(IObservableValue<bool> externalReadOnly)
        {
            _externalReadOnly = externalReadOnly;
            return (TBuilder)this;
        }

        /// <summary>
        /// Gives the colour of the property built.
        /// </summary>
        public TBuilder SetColor(Color color)
        {
            _color = color;
            return (TBuilder)this;
        }

        /// <summary>
        /// Runs <paramref name="callback"/> after the value was changed through the property built.
        /// </summary>
        public TBuilder SetValueChangedCallback(Action callback)
        {
            _valueChangedCallback = callback;
            return (TBuilder)this;
        }

        /// <summary>
        /// Runs <paramref name="callback"/> (new value, previous value) after the value was changed through the
        /// property built.
        /// </summary>
        protected void SetCallbackCore(Action<T, T> callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Forgets the settings of the derived builder.
        /// </summary>
        protected virtual void ResetSettings()
        {
        }

        /// <summary>
        /// Applies the shared settings to <paramref name="property"/> and returns it.
        /// </summary>
        protected TProperty Finish<TProperty>(TProperty property, string debugName)
            where TProperty : ValuePresenterProperty<T>
        {
            property.DebugInformation = new DebugInformation { DebugName = debugName, MethodName = _callerName };
            property.Logger = _logger;
            if (_color.HasValue)
            {
                property.Color = _color.Value;
            }

            property.IsReadOnly = _isReadOnly;
            property.SetExternalReadOnly(_externalReadOnly);
            property.SetValueChangedCallback(_valueChangedCallback);
            property.SetCallback(_callback);
            return property;
        }
    }
}
