namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Describes one encoder of a raw cycle.
    /// </summary>
    public struct EncodersDescriptor
    {
        /// <summary>Encoder identifier.</summary>
        public uint EncoderId;
    }
}
