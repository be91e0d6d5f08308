// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections.Generic;

namespace BaseUtil.Net
{
    /// <summary>
    /// Builds a <see cref="BidirectionalDictionary{T1,T2}"/> from pairs.
    /// </summary>
    public class BidirectionalDictionaryBuilder<T1, T2>
    {
        private readonly List<KeyValuePair<T1, T2>> _pairs = new List<KeyValuePair<T1, T2>>();

        /// <summary>
        /// Adds a pair.
        /// </summary>
        public BidirectionalDictionaryBuilder<T1, T2> Add(T1 value1, T2 value2)
        {
            _pairs.Add(new KeyValuePair<T1, T2>(value1, value2));
            return this;
        }

        /// <summary>
        /// Builds the dictionary; a value mapped twice either way throws unless
        /// <paramref name="thrownExceptionOnDuplication"/> is false (then the first mapping wins).
        /// </summary>
        public BidirectionalDictionary<T1, T2> BuildBidirectionalDictionary(bool thrownExceptionOnDuplication = true)
        {
            return new BidirectionalDictionary<T1, T2>(_pairs, thrownExceptionOnDuplication);
        }
    }
}
