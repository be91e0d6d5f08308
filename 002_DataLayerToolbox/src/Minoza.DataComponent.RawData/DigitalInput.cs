namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// State of the digital inputs in a raw cycle.
    /// </summary>
    public struct DigitalInput
    {
        /// <summary>Inputs that are on, one bit per input.</summary>
        public ulong InputsMask;
    }
}
