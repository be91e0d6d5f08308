// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.MemoryZone
{
    /// <summary>
    /// A run of consecutive indexes, from <see cref="First"/> to <see cref="Last"/> included; empty when it holds
    /// no index.
    /// </summary>
    public struct IndexRange
    {
        private IndexRange(int first, int count)
        {
            First = first;
            Count = System.Math.Max(0, count);
        }

        /// <summary>
        /// The first index of the range.
        /// </summary>
        public int First { get; }

        /// <summary>
        /// How many indexes the range holds.
        /// </summary>
        public int Count { get; }

        /// <summary>
        /// The last index of the range (one before <see cref="First"/> when the range is empty).
        /// </summary>
        public int Last => First + Count - 1;

        /// <summary>
        /// Whether the range holds no index.
        /// </summary>
        public bool IsEmpty => Count == 0;

        /// <summary>
        /// The range of <paramref name="count"/> indexes from <paramref name="first"/>, cut so that it goes no further
        /// than <paramref name="maximumIndex"/>.
        /// </summary>
        public static IndexRange CreateFromCount(int first, int count, int maximumIndex)
        {
            long last = System.Math.Min((long)first + count - 1, maximumIndex);
            return new IndexRange(first, (int)System.Math.Max(0, last - first + 1));
        }

        /// <summary>
        /// Whether <paramref name="index"/> is in the range.
        /// </summary>
        public bool Contains(int index)
        {
            return Count > 0 && index >= First && index <= Last;
        }
    }
}
