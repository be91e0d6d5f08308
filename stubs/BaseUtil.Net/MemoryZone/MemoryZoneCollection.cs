// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BaseUtil.Net.MemoryZone
{
    /// <summary>
    /// A list of memory zones that keeps the zones merged where they follow each other in memory.
    /// </summary>
    public class MemoryZoneCollection<T> : IMemoryZoneCollection<T> where T : struct
    {
        private readonly List<IMemoryZone<T>> _discrete = new List<IMemoryZone<T>>();
        private readonly List<IMemoryZone<T>> _adjacents = new List<IMemoryZone<T>>();

        public IReadOnlyList<IMemoryZone<T>> DiscreteMemoryZones => _discrete;

        public IReadOnlyList<IReadOnlyMemoryZone<T>> DiscreteReadOnlyMemoryZones => _discrete;

        public IReadOnlyList<IMemoryZone<T>> AdjacentsMemoryZones => _adjacents;

        public int TotalCount { get; private set; }

        public int TotalCapacity { get; private set; }

        public long TotalCapacityInBytes => (long)TotalCapacity * Unsafe.SizeOf<T>();

        public void Add(IMemoryZone<T> zone)
        {
            _discrete.Add(zone);
            TotalCount += zone.Count;
            TotalCapacity += zone.Capacity;
            Merge(zone);
        }

        public void UpdateAdjacentsMemoryZones()
        {
            _adjacents.Clear();
            foreach (var zone in _discrete)
            {
                Merge(zone);
            }
        }

        private void Merge(IMemoryZone<T> zone)
        {
            var last = _adjacents.Count == 0 ? null : _adjacents[_adjacents.Count - 1] as MemoryZone<T>;
            if (last != null && zone is MemoryZone<T> next && next.Array == last.Array
                && next.Offset == last.Offset + last.Capacity)
            {
                _adjacents[_adjacents.Count - 1] = new MemoryZone<T>(last.Array, last.Offset,
                                                                     last.Capacity + next.Capacity,
                                                                     last.Count + next.Count);
                return;
            }
            _adjacents.Add(zone);
        }
    }
}
