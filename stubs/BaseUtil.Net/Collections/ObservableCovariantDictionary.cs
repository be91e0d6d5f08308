// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Collections
{
    /// <summary>
    /// An observable dictionary of <typeparamref name="TValue"/> that is also seen as a read-only observable
    /// dictionary of the base type <typeparamref name="TBase"/>.
    /// </summary>
    public class ObservableCovariantDictionary<TKey, TBase, TValue> : ObservableDictionary<TKey, TValue>, IObservableReadOnlyDictionary<TKey, TBase>
        where TValue : TBase
    {
        /// <summary>
        /// Creates an empty dictionary whose notifications are raised at once.
        /// </summary>
        public ObservableCovariantDictionary()
        {
        }

        /// <summary>
        /// Creates an empty dictionary whose notifications go through <paramref name="notificationLock"/>.
        /// </summary>
        public ObservableCovariantDictionary(INotificationLock notificationLock)
            : base(notificationLock)
        {
        }

        int IReadOnlyCollection<KeyValuePair<TKey, TBase>>.Count => Count;

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TBase>.Keys => Keys;

        IEnumerable<TBase> IReadOnlyDictionary<TKey, TBase>.Values => Values.Select(value => (TBase)value);

        TBase IReadOnlyDictionary<TKey, TBase>.this[TKey key] => this[key];

        bool IReadOnlyDictionary<TKey, TBase>.ContainsKey(TKey key) => ContainsKey(key);

        bool IReadOnlyDictionary<TKey, TBase>.TryGetValue(TKey key, out TBase value)
        {
            bool found = TryGetValue(key, out var derived);
            value = derived;
            return found;
        }

        IEnumerator<KeyValuePair<TKey, TBase>> IEnumerable<KeyValuePair<TKey, TBase>>.GetEnumerator()
        {
            foreach (var pair in (IEnumerable<KeyValuePair<TKey, TValue>>)this)
            {
                yield return new KeyValuePair<TKey, TBase>(pair.Key, pair.Value);
            }
        }
    }
}
