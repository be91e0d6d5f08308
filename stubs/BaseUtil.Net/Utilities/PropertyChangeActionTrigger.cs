// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace BaseUtil.Net.Utilities
{
    /// <summary>
    /// Runs an action each time a given property of a source changes, until disposed.
    /// </summary>
    public class PropertyChangeActionTrigger : IDisposable
    {
        private readonly string _propertyName;
        private INotifyPropertyChanged _source;
        private Action _notify;

        /// <summary>
        /// Starts following <paramref name="propertyName"/> of <paramref name="source"/>; <paramref name="action"/>
        /// gets the new value of the property.
        /// </summary>
        public PropertyChangeActionTrigger(INotifyPropertyChanged source, string propertyName, Action<object> action)
            : this(source, propertyName, () => action(ReadProperty(source, propertyName)))
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
        }

        /// <summary>
        /// Starts following <paramref name="propertyName"/> of <paramref name="source"/>; <paramref name="notify"/>
        /// runs on each change.
        /// </summary>
        internal PropertyChangeActionTrigger(INotifyPropertyChanged source, string propertyName, Action notify)
        {
            _source = source ?? throw new ArgumentNullException(nameof(source));
            _propertyName = propertyName;
            _notify = notify ?? throw new ArgumentNullException(nameof(notify));
            _source.PropertyChanged += OnSourcePropertyChanged;
        }

        /// <summary>
        /// Stops following the source.
        /// </summary>
        public void Dispose()
        {
            if (_source != null)
            {
                _source.PropertyChanged -= OnSourcePropertyChanged;
            }

            _source = null;
            _notify = null;
        }

        private static object ReadProperty(object source, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            var property = source.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(candidate => candidate.Name == propertyName && candidate.GetIndexParameters().Length == 0);
            return property?.GetValue(source);
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != _propertyName)
            {
                return;
            }

            _notify?.Invoke();
        }
    }
}
