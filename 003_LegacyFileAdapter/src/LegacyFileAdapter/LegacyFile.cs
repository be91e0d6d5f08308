/*
 * Opens a legacy setup file and wraps it as a Setup. OpenSetup always passes false for
 * isCalibrationNeeded. InternalOpenSetup reads the file, converts its business and model parts,
 * and turns a ConversionException raised during that conversion into an error code.
 */
using Minoza.FileAccess;
using Minoza.FileAccess.LegacyFile;
using Minoza.Model.File;
using Minoza.Model.Setup;
using System.Runtime.InteropServices;

namespace LegacyFileAdapter
{
    public static partial class LegacyFile
    {
        #region Public Methods

        public static LegacyFileOpenResult OpenSetup(string fileName)
        {
            return InternalOpenSetup(fileName, false);
        }

        #endregion

        #region Internal Methods

        internal static LegacyFileOpenResult InternalOpenSetup(string fileName,
            [MarshalAs(UnmanagedType.U1)] bool isCalibrationNeeded)
        {
            var results = new LegacyFileOpenResult();

            // Runs before the try block, so an exception thrown while opening, ConversionException
            // included, reaches the caller rather than becoming an error code.
            var openResult = OpenSetupFixedVersion(fileName, isCalibrationNeeded);

            try
            {
                var businessSetup = openResult.BusinessSetup.ConvertToModel();
                var modelSetup = openResult.ModelSetup.ConvertToModel();
                results.Setup = new Setup(businessSetup, modelSetup);
                results.Adjustments = openResult.Adjustments;
                LegacyConversionErrorCode? errorCode = openResult.ErrorCode;
                results.ErrorCode = errorCode;
            }
            catch (ConversionException exception)
            {
                // Only the exception's code is stored; Setup and Adjustments are not assigned
                // here.
                LegacyConversionErrorCode? errorCode = exception.GetErrorCode();
                results.ErrorCode = errorCode;
            }
            return results;
        }
        #endregion
    }
}
