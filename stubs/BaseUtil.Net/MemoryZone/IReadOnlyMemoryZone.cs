// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.MemoryZone
{
    /// <summary>
    /// A read-only run of items inside an allocator's memory.
    /// </summary>
    public interface IReadOnlyMemoryZone<T> where T : struct
    {
        /// <summary>Items in use.</summary>
        int Count { get; }

        /// <summary>Items reserved.</summary>
        int Capacity { get; }

        /// <summary>Item at <paramref name="index"/>.</summary>
        T this[int index] { get; }
    }
}
