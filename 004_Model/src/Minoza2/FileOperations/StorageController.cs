namespace Minoza.Model.File
{

    /// <summary>
    /// Holds the default storage locations used by the file operations.
    /// </summary>
    internal class StorageController : IStorageController
    {
        /// <summary>
        /// Holds the information for the default locations
        /// </summary>
        public IModelStorageLocations StorageLocations { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageController"/> class.
        /// </summary>
        internal StorageController(IModelStorageLocations storageLocations)
        {
            // Stored without a null check, so StorageLocations is whatever the caller passed in.
            StorageLocations = storageLocations;
        }
    }
}
