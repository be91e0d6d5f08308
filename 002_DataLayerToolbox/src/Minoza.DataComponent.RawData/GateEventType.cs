namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Gate event a window is synchronized on.
    /// </summary>
    public enum GateEventType : ushort
    {
        /// <summary>Start of the gate.</summary>
        Start = 0,

        /// <summary>Threshold crossing (flank) in the gate.</summary>
        FLANK = 1,

        /// <summary>Peak in the gate.</summary>
        PEAK = 2,

        /// <summary>Threshold level in the gate.</summary>
        Level = 3
    }
}
