// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;

namespace BaseUtil.Net
{
    /// <summary>
    /// Builds a <see cref="BidirectionalDictionary{T1,T2}"/> between two enumerations, by member name or from pairs.
    /// </summary>
    public class BidirectionalEnumDictionaryBuilder<T1, T2>
        where T1 : struct, Enum
        where T2 : struct, Enum
    {
        private readonly List<KeyValuePair<T1, T2>> _pairs = new List<KeyValuePair<T1, T2>>();

        /// <summary>
        /// Adds a pair.
        /// </summary>
        public BidirectionalEnumDictionaryBuilder<T1, T2> Add(T1 value1, T2 value2)
        {
            _pairs.Add(new KeyValuePair<T1, T2>(value1, value2));
            return this;
        }

        /// <summary>
        /// Pairs each member of <typeparamref name="T1"/> with the member of <typeparamref name="T2"/> of the same name;
        /// members with no namesake, and values already paired (synonyms), are left out.
        /// </summary>
        public BidirectionalEnumDictionaryBuilder<T1, T2> AutomaticFill()
        {
            var paired1 = new HashSet<T1>();
            var paired2 = new HashSet<T2>();
            foreach (string name in Enum.GetNames(typeof(T1)))
            {
                var value1 = (T1)Enum.Parse(typeof(T1), name);
                if (!Enum.IsDefined(typeof(T2), name))
                {
                    continue;
                }

                var value2 = (T2)Enum.Parse(typeof(T2), name);
                if (!paired1.Contains(value1) && !paired2.Contains(value2))
                {
                    paired1.Add(value1);
                    paired2.Add(value2);
                    _pairs.Add(new KeyValuePair<T1, T2>(value1, value2));
                }
            }

            return this;
        }

        /// <summary>
        /// Adds the pairs of <paramref name="map"/>.
        /// </summary>
        public BidirectionalEnumDictionaryBuilder<T1, T2> FillFromMap(IReadOnlyDictionary<T1, T2> map)
        {
            foreach (var pair in map)
            {
                _pairs.Add(pair);
            }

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
