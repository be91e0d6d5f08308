namespace Minoza.Model.File
{
    /// <summary>
    /// The storage locations the host gives the model's file operations: the folders the setup and data files go to.
    /// </summary>
    public interface IModelStorageLocations
    {
        /// <summary>Gets the folder of the setup files.</summary>
        string SetupFolder { get; }

        /// <summary>Gets the folder of the data files.</summary>
        string DataFolder { get; }
    }
}
