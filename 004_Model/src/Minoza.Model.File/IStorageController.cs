namespace Minoza.Model.File
{
    /// <summary>
    /// Holds the default storage locations used by the file operations.
    /// </summary>
    public interface IStorageController
    {
        /// <summary>
        /// Gets or sets the default storage locations.
        /// </summary>
        IModelStorageLocations StorageLocations { get; set; }
    }
}
