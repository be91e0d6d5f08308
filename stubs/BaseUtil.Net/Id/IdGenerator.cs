// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;

namespace BaseUtil.Net.Id
{
    /// <summary>
    /// Gives identifiers from a first one, each made from the previous one by an increment function, up to (not
    /// including) a limit.
    /// </summary>
    public class IdGenerator<T> : IIdGenerator<T>
    {
        private readonly T _first;
        private readonly T _limit;
        private readonly Func<T, T> _increment;
        private T _next;

        /// <summary>
        /// Creates the generator of <paramref name="first"/>, increment(<paramref name="first"/>), ... up to
        /// <paramref name="limit"/>, which is never given.
        /// </summary>
        public IdGenerator(T first, T limit, Func<T, T> increment)
        {
            _first = first;
            _limit = limit;
            _increment = increment ?? throw new ArgumentNullException(nameof(increment));
            _next = first;
        }

        /// <summary>
        /// The increment of <see cref="ushort"/> identifiers (adds one).
        /// </summary>
        public static Func<ushort, ushort> UshortIncrementHandler { get; } = value => checked((ushort)(value + 1));

        /// <inheritdoc />
        public T GetNext()
        {
            if (EqualityComparer<T>.Default.Equals(_next, _limit))
            {
                throw new InvalidOperationException("No identifier left.");
            }

            T current = _next;
            _next = _increment(current);
            return current;
        }

        /// <inheritdoc />
        public void Reset()
        {
            _next = _first;
        }
    }
}
