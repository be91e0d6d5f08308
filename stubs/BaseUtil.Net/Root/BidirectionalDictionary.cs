// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;

namespace BaseUtil.Net
{
    /// <summary>
    /// A one-to-one map between values of <typeparamref name="T1"/> and <typeparamref name="T2"/>, used as a
    /// converter both ways. Made by <see cref="BidirectionalDictionaryBuilder{T1,T2}"/> or
    /// <see cref="BidirectionalEnumDictionaryBuilder{T1,T2}"/>.
    /// </summary>
    public class BidirectionalDictionary<T1, T2> : IConverter<T1, T2>
    {
        private readonly Dictionary<T1, T2> _forward;
        private readonly Dictionary<T2, T1> _backward;

        internal BidirectionalDictionary(IEnumerable<KeyValuePair<T1, T2>> pairs, bool thrownExceptionOnDuplication)
        {
            _forward = new Dictionary<T1, T2>();
            _backward = new Dictionary<T2, T1>();
            foreach (var pair in pairs)
            {
                bool keyTaken = _forward.TryGetValue(pair.Key, out var mapped);
                bool valueTaken = _backward.TryGetValue(pair.Value, out var mappedBack);
                bool samePair = keyTaken && valueTaken && Equals(mapped, pair.Value) && Equals(mappedBack, pair.Key);
                if ((keyTaken || valueTaken) && !samePair && thrownExceptionOnDuplication)
                {
                    throw new ArgumentException($"Duplicate mapping {pair.Key} <-> {pair.Value}.");
                }

                if (!keyTaken)
                {
                    _forward.Add(pair.Key, pair.Value);
                }

                if (!valueTaken)
                {
                    _backward.Add(pair.Value, pair.Key);
                }
            }
        }

        /// <summary>
        /// The value mapped to <paramref name="value"/>.
        /// </summary>
        public T2 this[T1 value] => Convert(value);

        /// <inheritdoc />
        public T2 Convert(T1 value)
        {
            if (value == null || !_forward.TryGetValue(value, out var result))
            {
                throw new KeyNotFoundException($"No mapping for {typeof(T1).Name} '{value}'.");
            }

            return result;
        }

        /// <inheritdoc />
        public T1 ConvertBack(T2 value)
        {
            if (value == null || !_backward.TryGetValue(value, out var result))
            {
                throw new KeyNotFoundException($"No mapping for {typeof(T2).Name} '{value}'.");
            }

            return result;
        }
    }
}
