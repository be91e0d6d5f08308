// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A presented property with a value of type <typeparamref name="T"/>: a set is ignored while read-only, and
    /// the callbacks run after the value was changed through the property.
    /// </summary>
    public abstract class ValuePresenterProperty<T> : PresenterProperty, IValueProperty<T>
    {
        private Action _valueChangedCallback;
        private Action<T, T> _callback;

        /// <summary>
        /// Creates the property; its notifications go through <paramref name="notificationLock"/> (at once when null).
        /// </summary>
        protected ValuePresenterProperty(INotificationLock notificationLock)
            : base(notificationLock)
        {
        }

        /// <summary>
        /// The value; a set while read-only is ignored (the first-commit callers set read-only properties where the set must
        /// not matter, and check IsReadOnly themselves where it must).
        /// </summary>
        public virtual T Value
        {
            get
            {
                return ReadValue();
            }
            set
            {
                if (IsReadOnly)
                {
                    Logger?.Invoke($"{DebugInformation?.NameSpace} {DebugInformation?.DebugName}: read-only, '{value}' ignored.");
                    return;
                }

                Logger?.Invoke($"{DebugInformation?.NameSpace} {DebugInformation?.DebugName}: value set to '{value}'.");
                SetValue(value);
            }
        }

        /// <summary>
        /// Sets the value even when read-only, then runs the callbacks if it changed.
        /// </summary>
        public void SetValue(T value)
        {
            var previous = ReadValue();
            WriteValue(value);
            var current = ReadValue();
            if (EqualityComparer<T>.Default.Equals(previous, current))
            {
                return;
            }

            _valueChangedCallback?.Invoke();
            _callback?.Invoke(current, previous);
        }

        /// <summary>
        /// Tells the listeners that the value changed.
        /// </summary>
        public void NotifyValuePropertyChanged()
        {
            RaisePropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Runs <paramref name="callback"/> after the value was changed through this property.
        /// </summary>
        internal void SetValueChangedCallback(Action callback)
        {
            _valueChangedCallback = callback;
        }

        /// <summary>
        /// Runs <paramref name="callback"/> (new value, previous value) after the value was changed through this property.
        /// </summary>
        internal void SetCallback(Action<T, T> callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Reads the value from the source.
        /// </summary>
        protected abstract T ReadValue();

        /// <summary>
        /// Writes the value to the source.
        /// </summary>
        protected abstract void WriteValue(T value);

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _valueChangedCallback = null;
                _callback = null;
            }

            base.Dispose(disposing);
        }

        /// <inheritdoc />
        protected override void RaiseAll()
        {
            base.RaiseAll();
            RaisePropertyChanged(nameof(Value));
        }
    }
}
