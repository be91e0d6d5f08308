using System.IO;

namespace Minoza.Model.File
{
    /// <summary>
    /// The folders the model's files go to, under a root folder the host gives: setups and data.
    /// </summary>
    public sealed class ModelStorageLocations : IModelStorageLocations
    {
        /// <summary>
        /// Creates the folders under <paramref name="rootFolder"/>.
        /// </summary>
        /// <param name="rootFolder">The root folder.</param>
        public ModelStorageLocations(string rootFolder)
        {
            RootFolder = Directory.CreateDirectory(rootFolder).FullName;
            SetupFolder = Directory.CreateDirectory(Path.Combine(RootFolder, "Setups")).FullName;
            DataFolder = Directory.CreateDirectory(Path.Combine(RootFolder, "Data")).FullName;
        }

        /// <summary>The root folder.</summary>
        public string RootFolder { get; }

        /// <summary>The folder of the setup files.</summary>
        public string SetupFolder { get; }

        /// <summary>The folder of the data files.</summary>
        public string DataFolder { get; }
    }
}
