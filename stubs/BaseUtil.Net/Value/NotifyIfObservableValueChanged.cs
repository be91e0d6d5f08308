// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// A scope that tells the listeners of an observable value that it changed if, when the scope ends, the value
    /// differs from what it was when the scope began (for values read from elsewhere).
    /// </summary>
    public sealed class NotifyIfObservableValueChanged<T> : IDisposable
    {
        private readonly T _initialValue;
        private ObservableValue<T> _observableValue;

        /// <summary>
        /// Begins the scope on <paramref name="observableValue"/>.
        /// </summary>
        public NotifyIfObservableValueChanged(ObservableValue<T> observableValue)
        {
            _observableValue = observableValue ?? throw new ArgumentNullException(nameof(observableValue));
            _initialValue = observableValue.Value;
        }

        /// <summary>
        /// Ends the scope, notifying if the value changed.
        /// </summary>
        public void Dispose()
        {
            var observableValue = _observableValue;
            _observableValue = null;
            if (observableValue != null && !EqualityComparer<T>.Default.Equals(_initialValue, observableValue.Value))
            {
                observableValue.NotifyValuePropertyChanged();
            }
        }
    }
}
