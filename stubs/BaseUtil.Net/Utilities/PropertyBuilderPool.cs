// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value.Presentation.Builder;

namespace BaseUtil.Net.Utilities
{
    /// <summary>
    /// Hands out property builders whose properties notify through <see cref="NotificationLock"/>. Each call gives a
    /// builder of its own, so builders in use never share settings.
    /// </summary>
    public sealed class PropertyBuilderPool
    {
        private PropertyBuilderPool()
        {
        }

        /// <summary>
        /// The one pool.
        /// </summary>
        public static PropertyBuilderPool Instance { get; } = new PropertyBuilderPool();

        /// <summary>
        /// The lock given to the builders handed out (the application-wide property change lock).
        /// </summary>
        public INotificationLock NotificationLock => NotificationLockProvider.Instance.PropertyChangedLock;

        /// <summary>
        /// A builder of value properties; <paramref name="messageHandler"/> gets the sets done through them, <paramref name="ownerName"/> tells where they are made.
        /// </summary>
        public ValuePropertyBuilder<T> GetValuePropertyBuilderInstance<T>(Action<string> messageHandler = null, [CallerMemberName] string ownerName = null)
        {
            return new ValuePropertyBuilder<T>(messageHandler, ownerName) { NotificationLock = NotificationLock };
        }

        /// <summary>
        /// A builder of numeric properties; <paramref name="messageHandler"/> gets the sets done through them, <paramref name="ownerName"/> tells where they are made.
        /// </summary>
        public NumericPropertyBuilder<T> GetNumericPropertyBuilderInstance<T>(Action<string> messageHandler = null, [CallerMemberName] string ownerName = null)
        {
            return new NumericPropertyBuilder<T>(messageHandler, ownerName) { NotificationLock = NotificationLock };
        }

        /// <summary>
        /// A builder of choice properties; <paramref name="messageHandler"/> gets the sets done through them, <paramref name="ownerName"/> tells where they are made.
        /// </summary>
        public ChoicePropertyBuilder<T> GetChoicePropertyBuilderInstance<T>(Action<string> messageHandler = null, [CallerMemberName] string ownerName = null)
        {
            return new ChoicePropertyBuilder<T>(messageHandler, ownerName) { NotificationLock = NotificationLock };
        }

        /// <summary>
        /// A builder of convertible choice properties; <paramref name="messageHandler"/> gets the sets done through them, <paramref name="ownerName"/> tells where they are made.
        /// </summary>
        public ConvertibleChoicePropertyBuilder<TSource, TTarget> GetConvertibleChoicePropertyBuilderInstance<TSource, TTarget>(Action<string> messageHandler = null, [CallerMemberName] string ownerName = null)
        {
            return new ConvertibleChoicePropertyBuilder<TSource, TTarget>(messageHandler, ownerName) { NotificationLock = NotificationLock };
        }

        /// <summary>
        /// A builder of value properties over values of their own; <paramref name="messageHandler"/> gets the sets done through them, <paramref name="ownerName"/> tells where they are made.
        /// </summary>
        public LocalValuePropertyBuilder<T> GetLocalValuePropertyBuilderInstance<T>(Action<string> messageHandler = null, [CallerMemberName] string ownerName = null)
        {
            return new LocalValuePropertyBuilder<T>(messageHandler, ownerName) { NotificationLock = NotificationLock };
        }

        /// <summary>
        /// A builder of numeric properties over values of their own; <paramref name="messageHandler"/> gets the sets done through them, <paramref name="ownerName"/> tells where they are made.
        /// </summary>
        public LocalNumericPropertyBuilder<T> GetLocalNumericPropertyBuilderInstance<T>(Action<string> messageHandler = null, [CallerMemberName] string ownerName = null)
        {
            return new LocalNumericPropertyBuilder<T>(messageHandler, ownerName) { NotificationLock = NotificationLock };
        }

        /// <summary>
        /// A builder of choice properties over values of their own; <paramref name="messageHandler"/> gets the sets done through them, <paramref name="ownerName"/> tells where they are made.
        /// </summary>
        public LocalChoicePropertyBuilder<T> GetLocalChoicePropertyBuilderInstance<T>(Action<string> messageHandler = null, [CallerMemberName] string ownerName = null)
        {
            return new LocalChoicePropertyBuilder<T>(messageHandler, ownerName) { NotificationLock = NotificationLock };
        }
    }
}
