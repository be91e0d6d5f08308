namespace Minoza.DataComponent
{
    /// <summary>
    /// What a player tells its callback with each cycle: where the cycle is and where it stands in its bunch.
    /// </summary>
    public class PushParameter
    {
        /// <summary>Position of the cycle in the patch.</summary>
        public Position PatchPosition { get; set; }

        /// <summary>Time stamp (Stopwatch ticks) when the cycle was taken up.</summary>
        public long CycleTimestamp { get; set; }

        /// <summary>True when a single position is played.</summary>
        public bool IsPlayAt { get; set; }

        /// <summary>Bunch the cycle belongs to.</summary>
        public ulong CycleBunchId { get; set; }

        /// <summary>Index of the cycle in its bunch.</summary>
        public ulong CycleIndexInBunch { get; set; }

        /// <summary>Cycles in the bunch.</summary>
        public ulong CycleQuantityInBunch { get; set; }

        /// <summary>True for the last cycle of its bunch.</summary>
        public bool IsLastInBunch()
        {
            return CycleIndexInBunch + 1 == CycleQuantityInBunch;
        }
    }
}
