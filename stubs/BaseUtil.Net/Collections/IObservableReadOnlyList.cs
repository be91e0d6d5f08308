// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace BaseUtil.Net.Collections
{
    /// <summary>
    /// A read-only list that raises <see cref="INotifyCollectionChanged.CollectionChanged"/> when it changes.
    /// </summary>
    public interface IObservableReadOnlyList<out T> : IReadOnlyList<T>, INotifyCollectionChanged
    {
    }
}
