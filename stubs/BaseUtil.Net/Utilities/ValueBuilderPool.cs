// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value.Builder;

namespace BaseUtil.Net.Utilities
{
    /// <summary>
    /// Hands out value builders whose values notify through <see cref="NotificationLock"/>. Each call gives a builder
    /// of its own, so builders in use never share settings.
    /// </summary>
    public sealed class ValueBuilderPool
    {
        private ValueBuilderPool()
        {
        }

        /// <summary>
        /// The one pool.
        /// </summary>
        public static ValueBuilderPool Instance { get; } = new ValueBuilderPool();

        /// <summary>
        /// The lock given to the builders handed out (the application-wide property change lock).
        /// </summary>
        public INotificationLock NotificationLock => NotificationLockProvider.Instance.PropertyChangedLock;

        /// <summary>
        /// A builder of observable values; <paramref name="messageHandler"/> gets the sets done through them, <paramref name="ownerName"/> tells where they are made.
        /// </summary>
        public ObservableValueBuilder<T> GetObservableValueBuilderInstance<T>(Action<string> messageHandler = null, [CallerMemberName] string ownerName = null)
        {
            return new ObservableValueBuilder<T>(messageHandler, ownerName) { NotificationLock = NotificationLock };
        }

        /// <summary>
        /// A builder of bounded values; <paramref name="messageHandler"/> gets the sets done through them, <paramref name="ownerName"/> tells where they are made.
        /// </summary>
        public BoundedValueBuilder<T> GetBoundedValueBuilderInstance<T>(Action<string> messageHandler = null, [CallerMemberName] string ownerName = null)
        {
            return new BoundedValueBuilder<T>(messageHandler, ownerName) { NotificationLock = NotificationLock };
        }

        /// <summary>
        /// A builder of choice values; <paramref name="messageHandler"/> gets the sets done through them, <paramref name="ownerName"/> tells where they are made.
        /// </summary>
        public ChoiceValueBuilder<T> GetChoiceValueBuilderInstance<T>(Action<string> messageHandler = null, [CallerMemberName] string ownerName = null)
        {
            return new ChoiceValueBuilder<T>(messageHandler, ownerName) { NotificationLock = NotificationLock };
        }
    }
}
