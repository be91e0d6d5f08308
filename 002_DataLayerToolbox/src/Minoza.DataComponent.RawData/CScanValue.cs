namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// One C-scan value of a context.
    /// </summary>
    public struct CScanValue
    {
        /// <summary>The value.</summary>
        public int Value;
    }
}
