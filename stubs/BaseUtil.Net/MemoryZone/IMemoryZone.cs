// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.MemoryZone
{
    /// <summary>
    /// A run of items inside an allocator's memory.
    /// </summary>
    public interface IMemoryZone<T> : IReadOnlyMemoryZone<T> where T : struct
    {
        /// <summary>Item at <paramref name="index"/>.</summary>
        new T this[int index] { get; set; }

        /// <summary>The reserved items, in place.</summary>
        Span<T> Memory { get; }

        /// <summary>Sets every item in use to <paramref name="value"/>.</summary>
        void Fill(T value);

        /// <summary>Copies the items of <paramref name="source"/> into this zone.</summary>
        void CopyFrom(IReadOnlyMemoryZone<T> source);
    }
}
