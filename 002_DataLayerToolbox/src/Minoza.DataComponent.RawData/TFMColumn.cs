namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Metadata of one computed TFM column.
    /// </summary>
    public struct TFMColumn
    {
        /// <summary>Computation status bits.</summary>
        public uint StatusMask;
    }
}
