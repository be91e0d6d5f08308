namespace Minoza.Model.Data
{
    /// <summary>
    /// Where acquired data is stored.
    /// </summary>
    public enum DataStorageType
    {
        /// <summary>
        /// In memory.
        /// </summary>
        Ram,

        /// <summary>
        /// On disk.
        /// </summary>
        Disk
    }
}
