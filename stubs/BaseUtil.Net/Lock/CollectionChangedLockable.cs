// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Specialized;

namespace BaseUtil.Net.Lock
{
    /// <summary>
    /// Raises <see cref="CollectionChanged"/> on behalf of a sender through a notification lock: while the lock is
    /// locked, the changes are deferred and sent in order when it is released.
    /// </summary>
    public class CollectionChangedLockable
    {
        private readonly object _sender;
        private readonly INotificationLock _notificationLock;
        private int _dropCount;

        /// <summary>
        /// Creates the lockable for <paramref name="sender"/>; with no lock, changes are raised at once.
        /// </summary>
        public CollectionChangedLockable(object sender, INotificationLock notificationLock)
        {
            _sender = sender;
            _notificationLock = notificationLock;
        }

        /// <summary>
        /// Raised with the sender given at construction.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Raises <see cref="CollectionChanged"/> now, or when the lock is released; nothing while a scope of
        /// <see cref="GetLockedScopeNoAccumulation"/> is open.
        /// </summary>
        public void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (_dropCount > 0)
            {
                return;
            }

            Action raise = () => CollectionChanged?.Invoke(_sender, args);
            if (_notificationLock == null)
            {
                raise();
                return;
            }

            _notificationLock.Notify(null, raise);
        }

        /// <summary>
        /// Until the returned scope is disposed, the changes raised are dropped, not kept for later.
        /// </summary>
        public IDisposable GetLockedScopeNoAccumulation()
        {
            _dropCount++;
            return new DropScope(this);
        }

        private sealed class DropScope : IDisposable
        {
            private CollectionChangedLockable _owner;

            public DropScope(CollectionChangedLockable owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                if (_owner != null)
                {
                    _owner._dropCount--;
                    _owner = null;
                }
            }
        }
    }
}
