namespace Minoza.DataComponent
{
    /// <summary>
    /// How a RAW file is open.
    /// </summary>
    public enum RawCycleStreamMode
    {
        /// <summary>Not open.</summary>
        Closed = 0,

        /// <summary>Not open yet.</summary>
        Unitialized = Closed,

        /// <summary>Open for reading.</summary>
        ReadOnly = 1,

        /// <summary>Open for writing (and reading back).</summary>
        WriteOnly = 2,

        /// <summary>Open for writing and reading.</summary>
        ReadWrite = WriteOnly
    }
}
