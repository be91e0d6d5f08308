// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections.Generic;
using System.Linq;

namespace BaseUtil.Net.Collections
{
    /// <summary>
    /// A dictionary of <typeparamref name="TValue"/> that is also seen as a read-only dictionary of the base type
    /// <typeparamref name="TBase"/>.
    /// </summary>
    public class CovariantDictionary<TKey, TBase, TValue> : Dictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TBase>
        where TValue : TBase
    {
        /// <summary>
        /// Creates an empty dictionary.
        /// </summary>
        public CovariantDictionary()
        {
        }

        /// <summary>
        /// Creates an empty dictionary with room for <paramref name="capacity"/> pairs.
        /// </summary>
        public CovariantDictionary(int capacity)
            : base(capacity)
        {
        }

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TBase>.Keys => Keys;

        IEnumerable<TBase> IReadOnlyDictionary<TKey, TBase>.Values => Values.Select(value => (TBase)value);

        TBase IReadOnlyDictionary<TKey, TBase>.this[TKey key] => this[key];

        int IReadOnlyCollection<KeyValuePair<TKey, TBase>>.Count => Count;

        bool IReadOnlyDictionary<TKey, TBase>.TryGetValue(TKey key, out TBase value)
        {
            bool found = TryGetValue(key, out var derived);
            value = derived;
            return found;
        }

        bool IReadOnlyDictionary<TKey, TBase>.ContainsKey(TKey key) => ContainsKey(key);

        IEnumerator<KeyValuePair<TKey, TBase>> IEnumerable<KeyValuePair<TKey, TBase>>.GetEnumerator()
        {
            foreach (var pair in (Dictionary<TKey, TValue>)this)
            {
                yield return new KeyValuePair<TKey, TBase>(pair.Key, pair.Value);
            }
        }
    }
}
