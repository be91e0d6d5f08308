// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;

namespace BaseUtil.Net.Lock
{
    /// <summary>
    /// A notification lock that can hang under a parent lock: what it releases goes on through the parent,
    /// so it is still deferred while the parent is locked.
    /// </summary>
    public class NotificationLock : INotificationLock, IDisposable
    {
        private readonly INotificationLock _parent;
        private readonly object _sync = new object();
        private readonly List<KeyValuePair<object, Action>> _pending = new List<KeyValuePair<object, Action>>();
        private readonly HashSet<object> _pendingKeys = new HashSet<object>();
        private int _lockCount;
        private bool _disposed;

        /// <summary>
        /// Creates a lock with no parent.
        /// </summary>
        public NotificationLock()
            : this(null)
        {
        }

        /// <summary>
        /// Creates a lock under <paramref name="parent"/> (none when null).
        /// </summary>
        public NotificationLock(INotificationLock parent)
        {
            _parent = parent;
        }

        /// <inheritdoc />
        public bool IsLocked
        {
            get
            {
                lock (_sync)
                {
                    if (_lockCount > 0)
                    {
                        return true;
                    }
                }

                return _parent != null && _parent.IsLocked;
            }
        }

        /// <inheritdoc />
        public IDisposable GetLockedScope()
        {
            lock (_sync)
            {
                _lockCount++;
            }

            return new LockedScope(this);
        }

        /// <inheritdoc />
        public void Notify(object key, Action notification)
        {
            if (notification == null)
            {
                return;
            }

            lock (_sync)
            {
                if (_lockCount > 0 && !_disposed)
                {
                    if (key == null || _pendingKeys.Add(key))
                    {
                        _pending.Add(new KeyValuePair<object, Action>(key, notification));
                    }

                    return;
                }
            }

            Send(key, notification);
        }

        /// <summary>
        /// Sends what is still queued and stops deferring.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sends what is still queued and stops deferring.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                _lockCount = 0;
            }

            Flush();
        }

        private void Release()
        {
            lock (_sync)
            {
                if (_lockCount == 0)
                {
                    return;
                }

                _lockCount--;
                if (_lockCount > 0)
                {
                    return;
                }
            }

            Flush();
        }

        private void Flush()
        {
            KeyValuePair<object, Action>[] pending;
            lock (_sync)
            {
                pending = _pending.ToArray();
                _pending.Clear();
                _pendingKeys.Clear();
            }

            Exception first = null;
            foreach (var item in pending)
            {
                try
                {
                    Send(item.Key, item.Value);
                }
                catch (Exception exception)
                {
                    first = first ?? exception;
                }
            }

            if (first != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(first).Throw();
            }
        }

        private void Send(object key, Action notification)
        {
            if (_parent != null)
            {
                _parent.Notify(key, notification);
            }
            else
            {
                notification();
            }
        }

        private sealed class LockedScope : IDisposable
        {
            private NotificationLock _owner;

            public LockedScope(NotificationLock owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                var owner = _owner;
                _owner = null;
                owner?.Release();
            }
        }
    }
}
