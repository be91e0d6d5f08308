namespace Minoza.Model.Inspection
{
    /// <summary>
    /// How the acquired data is stored.
    /// </summary>
    public enum StorageType
    {
        /// <summary>
        /// The raw cycles.
        /// </summary>
        Raw
    }
}
