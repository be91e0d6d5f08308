// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Lock
{
    /// <summary>
    /// Raises <see cref="LockableEvent"/> on behalf of a sender through a notification lock: while the lock is
    /// locked, the raises are deferred and sent once when it is released.
    /// </summary>
    public class LockableEventHandler : IDisposable
    {
        private readonly object _sender;
        private readonly INotificationLock _notificationLock;
        private bool _disposed;

        /// <summary>
        /// Creates the handler for <paramref name="sender"/>; with no lock, the event is raised at once.
        /// </summary>
        public LockableEventHandler(object sender, INotificationLock notificationLock)
        {
            _sender = sender;
            _notificationLock = notificationLock;
        }

        /// <summary>
        /// Raised with the sender given at construction and empty arguments.
        /// </summary>
        public event EventHandler LockableEvent;

        /// <summary>
        /// Raises <see cref="LockableEvent"/> now, or once when the lock is released.
        /// </summary>
        public void RaiseEvent()
        {
            if (_disposed)
            {
                return;
            }

            Action raise = () =>
            {
                if (!_disposed)
                {
                    LockableEvent?.Invoke(_sender, EventArgs.Empty);
                }
            };

            if (_notificationLock == null)
            {
                raise();
                return;
            }

            _notificationLock.Notify(this, raise);
        }

        /// <summary>
        /// Drops the subscribers; later and pending raises do nothing.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            LockableEvent = null;
        }
    }
}
