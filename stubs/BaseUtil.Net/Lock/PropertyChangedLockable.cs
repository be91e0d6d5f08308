// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.ComponentModel;

namespace BaseUtil.Net.Lock
{
    /// <summary>
    /// Raises <see cref="PropertyChanged"/> on behalf of a sender through a notification lock: while the lock is
    /// locked, the changes are deferred, one per property name.
    /// </summary>
    public class PropertyChangedLockable
    {
        private readonly object _sender;
        private readonly INotificationLock _notificationLock;

        /// <summary>
        /// Creates the lockable for <paramref name="sender"/>; with no lock, changes are raised at once.
        /// </summary>
        public PropertyChangedLockable(object sender, INotificationLock notificationLock)
        {
            _sender = sender;
            _notificationLock = notificationLock;
        }

        /// <summary>
        /// Raised with the sender given at construction.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> now, or when the lock is released.
        /// </summary>
        public void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            Action raise = () => PropertyChanged?.Invoke(_sender, args);
            if (_notificationLock == null)
            {
                raise();
                return;
            }

            _notificationLock.Notify(Tuple.Create(this, args?.PropertyName), raise);
        }
    }
}
