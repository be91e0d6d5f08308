namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Identification of a raw cycle (or of one of its contexts).
    /// </summary>
    public struct CycleInfo
    {
        /// <summary>Acquisition time stamp.</summary>
        public long TimeStamp;

        /// <summary>Cycle identifier.</summary>
        public ulong CycleId;

        /// <summary>Configuration the cycle was acquired with.</summary>
        public ConfigId ConfigId;
    }
}
