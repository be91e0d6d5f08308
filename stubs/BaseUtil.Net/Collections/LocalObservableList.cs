// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections.Generic;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Collections
{
    /// <summary>
    /// The observable list a model object creates and owns, over an optional notification lock.
    /// </summary>
    public class LocalObservableList<T> : ObservableList<T>
    {
        /// <summary>
        /// Creates an empty list whose notifications are raised at once.
        /// </summary>
        public LocalObservableList()
        {
        }

        /// <summary>
        /// Creates an empty list whose notifications go through <paramref name="notificationLock"/>.
        /// </summary>
        public LocalObservableList(INotificationLock notificationLock)
            : base(notificationLock)
        {
        }

        /// <summary>
        /// Creates a list holding <paramref name="items"/>, whose notifications go through
        /// <paramref name="notificationLock"/>.
        /// </summary>
        public LocalObservableList(IEnumerable<T> items, INotificationLock notificationLock = null)
            : base(items, notificationLock)
        {
        }
    }
}
