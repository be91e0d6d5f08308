// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections.Generic;

namespace BaseUtil.Net.MemoryZone
{
    /// <summary>
    /// A read-only list of memory zones.
    /// </summary>
    public interface IReadOnlyMemoryZoneCollection<T> where T : struct
    {
        /// <summary>The zones, in the order they were added.</summary>
        IReadOnlyList<IReadOnlyMemoryZone<T>> DiscreteReadOnlyMemoryZones { get; }

        /// <summary>Items in use in all the zones.</summary>
        int TotalCount { get; }

        /// <summary>Items reserved in all the zones.</summary>
        int TotalCapacity { get; }

        /// <summary>Bytes reserved in all the zones.</summary>
        long TotalCapacityInBytes { get; }
    }
}
