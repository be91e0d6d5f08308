namespace Minoza.DataComponent
{
    /// <summary>
    /// Value of one encoder in a raw cycle.
    /// </summary>
    public struct EncoderValue
    {
        /// <summary>Encoder position, in steps.</summary>
        public int Position;
    }
}
