// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections.Generic;

namespace BaseUtil.Net.MemoryZone
{
    /// <summary>
    /// A list of memory zones, seen one by one (discrete) or merged where they follow each other in memory
    /// (adjacent).
    /// </summary>
    public interface IMemoryZoneCollection<T> : IReadOnlyMemoryZoneCollection<T> where T : struct
    {
        /// <summary>The zones, in the order they were added.</summary>
        IReadOnlyList<IMemoryZone<T>> DiscreteMemoryZones { get; }

        /// <summary>The zones merged where they follow each other in memory.</summary>
        IReadOnlyList<IMemoryZone<T>> AdjacentsMemoryZones { get; }

        /// <summary>Appends a zone.</summary>
        void Add(IMemoryZone<T> zone);

        /// <summary>Merges the zones again.</summary>
        void UpdateAdjacentsMemoryZones();
    }
}
