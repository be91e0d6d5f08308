namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Describes the digital inputs of a raw cycle.
    /// </summary>
    public struct DigitalInputDescriptor
    {
        /// <summary>Number of digital inputs available.</summary>
        public uint DigitalInputQuantity;

        /// <summary>Mask of the available digital inputs, one bit per input.</summary>
        public ulong AvailableDigitalInputMask;
    }
}
