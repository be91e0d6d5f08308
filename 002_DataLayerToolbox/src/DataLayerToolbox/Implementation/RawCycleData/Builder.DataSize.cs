namespace Minoza.DataLayerToolbox.RawCycleData
{
    /// <summary>
    /// Defines the size of each sample coming from the MGX
    /// </summary>
    public enum DataSize
    {
        /// <summary>
        /// Values equal the bit count, so casting to int gives bits per sample.
        /// </summary>
        EightBits = 8,
        TwelveBits = 12,
        SixteenBits = 16,
    }
}
