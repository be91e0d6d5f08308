using Minoza.Model.File;

namespace Minoza.FileAccess.LegacyFile
{
    /// <summary>
    /// Opens the setup and data files of the earlier instruments.
    /// </summary>
    public interface ILegacyFileConverter
    {
        /// <summary>
        /// Gives the preview image of a legacy file.
        /// </summary>
        /// <param name="fileName">The legacy file.</param>
        FilePreviewInfo GetPreviewInfo(string fileName);

        /// <summary>
        /// Opens a legacy setup file into the current setup.
        /// </summary>
        /// <param name="fileName">The legacy setup file.</param>
        LegacyFileOpenResult OpenSetup(string fileName);

        /// <summary>
        /// Opens a legacy data file: its setup into the current setup, its cycles into a RAW cycle data file.
        /// </summary>
        /// <param name="sourceFileName">The legacy data file.</param>
        /// <param name="temporaryFileName">The RAW cycle data file to write.</param>
        LegacyFileOpenResult OpenData(string sourceFileName, string temporaryFileName);
    }
}
