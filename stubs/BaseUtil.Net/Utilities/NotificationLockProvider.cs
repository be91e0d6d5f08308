// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Utilities
{
    /// <summary>
    /// The application-wide notification locks: the property change notifications of the values and properties
    /// built by the pools go through <see cref="PropertyChangedLock"/>.
    /// </summary>
    public sealed class NotificationLockProvider : INotificationLockProvider
    {
        private readonly NotificationLock _propertyChangedLock = new NotificationLock();

        private NotificationLockProvider()
        {
        }

        /// <summary>
        /// The one provider.
        /// </summary>
        public static NotificationLockProvider Instance { get; } = new NotificationLockProvider();

        /// <inheritdoc />
        public INotificationLock PropertyChangedLock => _propertyChangedLock;

        /// <summary>
        /// Holds back the property change notifications until the returned scope is disposed; they are sent then.
        /// </summary>
        public IDisposable GetDisablePropertyChangedScope()
        {
            return _propertyChangedLock.GetLockedScope();
        }
    }
}
