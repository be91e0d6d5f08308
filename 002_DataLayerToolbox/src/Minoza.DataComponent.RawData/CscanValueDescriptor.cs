namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Describes the C-scan values of a context.
    /// </summary>
    public struct CscanValueDescriptor
    {
        /// <summary>Type of the values.</summary>
        public DataType Type;
    }
}
