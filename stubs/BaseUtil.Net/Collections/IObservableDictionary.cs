// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace BaseUtil.Net.Collections
{
    /// <summary>
    /// A dictionary that raises <see cref="INotifyCollectionChanged.CollectionChanged"/> when it changes
    /// (items are <see cref="KeyValuePair{TKey,TValue}"/>).
    /// </summary>
    public interface IObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged
    {
    }
}
