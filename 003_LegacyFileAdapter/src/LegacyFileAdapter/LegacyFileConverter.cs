/*
 * Implements ILegacyFileConverter as a sealed, stateless facade that forwards each call to the
 * static LegacyFile methods. OpenData is handled by LegacyFile.ConvertDataFile, which receives
 * both the source and the temporary file names.
 */
using Minoza.FileAccess.LegacyFile;
using Minoza.Model.File;

namespace LegacyFileAdapter
{
    public sealed class LegacyFileConverter : ILegacyFileConverter
    {
        #region ILegacyFileConverter Members

        public FilePreviewInfo GetPreviewInfo(string fileName)
        {
            return LegacyFile.GetPreviewInfo(fileName);
        }

        public LegacyFileOpenResult OpenSetup(string fileName)
        {
            return LegacyFile.OpenSetup(fileName);
        }

        public LegacyFileOpenResult OpenData(string sourceFileName, string temporaryFileName)
        {
            return LegacyFile.ConvertDataFile(sourceFileName, temporaryFileName);
        }

        #endregion
    }
}
