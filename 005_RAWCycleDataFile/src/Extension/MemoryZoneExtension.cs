/*
 * Run-length encodes a list of memory zones by their (Count, Capacity) pair, one entry per run of
 * equal neighbours. For example, zones (4,8),(4,8),(2,8) give {4,8,Repeat 2} then {2,8,Repeat 1}.
 * An empty list gives an empty result. Only neighbouring zones merge, so (4,8),(2,8),(4,8) gives
 * three entries.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using BaseUtil.Net.MemoryZone;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Extension;

internal static class MemoryZoneExtension
{
    public static List<ConsecutiveCount> ComputeConsecutivesCounts<T>(this IReadOnlyMemoryZoneCollection<T> zone) where T : struct
    {
        return ComputeConsecutivesCounts(zone.DiscreteReadOnlyMemoryZones);
    }

    public static List<ConsecutiveCount> ComputeConsecutivesCounts<T>(IReadOnlyList<IReadOnlyMemoryZone<T>> zones) where T : struct
    {
        var result = new List<ConsecutiveCount>();
        var index = 0;
        while (index < zones.Count)
        {
            var currentIndex = index;
            var zoneRef = zones[index];
            var zoneCount = zoneRef.Count;
            var zoneCapacity = zoneRef.Capacity;
            index++;
            // The empty-bodied loop moves index past each following zone whose count and capacity
            // both match the first zone of the run.
            for (; index < zones.Count && zones[index].Count == zoneCount && zones[index].Capacity == zoneCapacity; index++) ;
            var repetition = index - currentIndex;

            var o = new ConsecutiveCount()
            {
                Count = (uint)zoneCount,
                Capacity = (uint)zoneCapacity,
                Repeat = (uint)repetition
            };
            result.Add(o);
        }

        return result;
    }

    /// <summary>
    /// Three uint fields with no padding, so StaticSizeOf is 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct ConsecutiveCount
    {
        public uint Count;
        public uint Capacity;
        public uint Repeat;

        public static readonly int StaticSizeOf;

        static ConsecutiveCount()
        {
            StaticSizeOf = Unsafe.SizeOf<ConsecutiveCount>();
        }
    }
}
