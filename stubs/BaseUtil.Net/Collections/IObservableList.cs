// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace BaseUtil.Net.Collections
{
    /// <summary>
    /// A list that raises <see cref="INotifyCollectionChanged.CollectionChanged"/> when it changes.
    /// </summary>
    public interface IObservableList<T> : IList<T>, INotifyCollectionChanged
    {
        /// <summary>
        /// Adds the items at the end, with one notification.
        /// </summary>
        void AddRange(IEnumerable<T> items);

        /// <summary>
        /// Replaces the whole content by the items, with one notification.
        /// </summary>
        void Swap(IEnumerable<T> items);
    }
}
