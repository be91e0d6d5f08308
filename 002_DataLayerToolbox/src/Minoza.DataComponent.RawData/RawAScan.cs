namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Metadata of one acquired A-scan.
    /// </summary>
    public struct RawAScan
    {
        /// <summary>Acquisition status bits.</summary>
        public uint StatusMask;

        /// <summary>Absolute start of the A-scan, in seconds.</summary>
        public float AbsoluteStart;

        /// <summary>Absolute end of the A-scan, in seconds.</summary>
        public float AbsoluteEnd;
    }
}
