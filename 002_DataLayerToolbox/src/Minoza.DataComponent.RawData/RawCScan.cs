namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// One gate measurement (C-scan point) of a context.
    /// </summary>
    public struct RawCScan
    {
        /// <summary>Measurement status bits.</summary>
        public uint StatusMask;

        /// <summary>Peak amplitude, in samples.</summary>
        public int Peak;

        /// <summary>Time of the threshold crossing, in seconds.</summary>
        public float AbsolutePositionCrossing;

        /// <summary>Time of the peak, in seconds.</summary>
        public float AbsolutePositionPeak;

        /// <summary>Absolute start of the gate.</summary>
        public ulong AbsoluteStart;

        /// <summary>Absolute end of the gate.</summary>
        public ulong AbsoluteEnd;
    }
}
