namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Type of C-scan values.
    /// </summary>
    public enum DataType
    {
        /// <summary>Packed integer values.</summary>
        PACK_I = 0
    }
}
