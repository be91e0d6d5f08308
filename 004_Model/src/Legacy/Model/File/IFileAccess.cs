using System;
using Minoza.Foundation.Storage;
using Minoza.Model.File.Export;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File
{
	/// <summary>
	/// Interface to File access
	/// </summary>
	public interface IFileAccess : IDisposable
	{
		/// <summary>
		/// Preview a file
		/// </summary>
		/// <param name="fullPath">Full path to file</param>
		/// <returns>Information containing output info from the file and possible error</returns>
		FilePreviewInfo PreviewFile(string fullPath);

		/// <summary>
		/// Loads the setup from the path and name passed in as the parameteres.
		/// </summary>
		/// <param name="source">The storage location</param>
		/// <param name="fileName">Filename to be loaded</param>
		/// <returns>OpenResult object containing the status/error from trying to open the file</returns>
		OpenResult LoadSetup(IStorageLocation source, string fileName);

		/// <summary>
		/// Saves the setup with the path and name passed in as the parameteres.
		/// </summary>
		/// <param name="destination">The storage location</param>
		/// <param name="fileName">Filename to be saved</param>
		void SaveSetup(IStorageLocation destination, string fileName);

		/// <summary>
		/// Gets the default setup path.
		/// </summary>
		string DefaultSetupPath { get; }

		/// <summary>
		/// Loads the data from the path and name passed in as the parameteres.
		/// </summary>
		/// <param name="source">The storage location</param>
		/// <param name="fileName">Filename to be loaded</param>
		/// <returns></returns>
		OpenResult LoadData(IStorageLocation source, string fileName);
		
		/// <summary>
		/// Creates a new data stream.
		/// </summary>
		/// <param name="forceNewFile">Create a new file or append to the current one.</param>
		/// <returns></returns>
		bool CreateNewStream(bool forceNewFile);

		/// <summary>
		/// Loads a law file.
		/// </summary>
		/// <param name="lawFilePath">The file path.</param>
		/// <param name="groupId">The TFM group id</param>
		/// <returns></returns>
		OpenResult LoadLawFile(string lawFilePath, uint groupId);

		/// <summary>
		/// Saves the data with the path and name passed in as the parameters.
		/// </summary>
		/// <param name="destination">The storage location</param>
		/// <param name="fileName">Filename to be saved</param>
		void SaveData(IStorageLocation destination, string fileName);

		/// <summary>
		/// Gets the name of the current file.
		/// </summary>
		string CurrentFileName { get; }

		/// <summary>
		/// Returns false when the data system can't seek (e.g. no software filing available).
		/// </summary>
		Func<bool> CanSeek { get; }

		/// <summary>
		/// Returns true if the setup file is being loaded.
		/// </summary>
		Func<bool> IsLoadingSetup { get; }

		/// <summary>
		/// Exports all values on a C scan (Top/Side/End/Measure1-5) to CSV
		/// </summary>
		/// <param name="settings">The settings for C Scan export</param>
		void ExportCScanData(ExportCScanDataSettings settings);

		/// <summary>
		/// Exports a B Scan
		/// </summary>
		/// <param name="settings">The settings for B Scan export</param>
		void ExportBScanData(ExportBScanDataSettings settings);

		/// <summary>
		/// Exports the raw cycle data
		/// </summary>
		/// <param name="filePath">The path of the exported file</param>
		void ExportRawCycleData(string filePath);

		/// <summary>
		/// Creates a controller used to export C scan and B scan data.
		/// </summary>
		/// <param name="groups">The groups from which to create the orthogoanl and tangential axes settings</param>
		/// <returns>An export data controller instance.</returns>
		IExportDataController CreateExportDataController(IGroups groups);
	}
}
