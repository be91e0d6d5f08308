using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.Foundation.Storage;
using Minoza.Model.File.Output;

namespace Minoza.Model.File
{
    /// <summary>
    /// The model's files: setups, data, law files and exports, through the delegated file access.
    /// </summary>
    public interface IFileController : IDisposable
    {
        /// <summary>
        /// Gets the name data files are saved under.
        /// </summary>
        IValueProperty<string> DataFileSaveName { get; }

        /// <summary>
        /// Gets what composes the names of the files saved.
        /// </summary>
        ICompositeNameGenerator SaveNameGenerator { get; }

        /// <summary>
        /// Gets the services on the probe files.
        /// </summary>
        IProbeFileServices ProbeFileServices { get; }

        /// <summary>
        /// Previews a file.
        /// </summary>
        FilePreviewInfo PreviewFile(string fileName);

        /// <summary>
        /// Loads a data file.
        /// </summary>
        OpenResult LoadData(IStorageLocation source, string fileName, bool resetSetupFileName);

        /// <summary>
        /// Saves the data.
        /// </summary>
        void SaveData(IStorageLocation destination, string fileName);

        /// <summary>
        /// Exports the C-scan data of a C-scan data source; returns the file written.
        /// </summary>
        string ExportCScanData(string exportLocation, int dataSourceIndex);

        /// <summary>
        /// Exports the B-scan data; returns the file written.
        /// </summary>
        string ExportBScanData(string exportLocation);

        /// <summary>
        /// Exports the raw cycle data.
        /// </summary>
        void ExportRawCycleData(string filePath);

        /// <summary>
        /// Tells whether a file exists in a storage location.
        /// </summary>
        bool Exists(IStorageLocation destination, string fileName);

        /// <summary>
        /// Loads a setup file.
        /// </summary>
        OpenResult LoadSetup(IStorageLocation source, string fileName);

        /// <summary>
        /// Loads a law file for a TFM group.
        /// </summary>
        OpenResult LoadLawFile(string lawFilePath, uint groupId);

        /// <summary>
        /// Saves the setup.
        /// </summary>
        void SaveSetup(IStorageLocation destination, string fileName);

        /// <summary>
        /// Loads the default setup.
        /// </summary>
        OpenResult ResetToDefaultSetup();
    }
}
