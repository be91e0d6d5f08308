/*
 * Names export files after the data file name without its extension, plus the current local time
 * and the given extension.
 */
using System;
using System.Globalization;
using System.IO;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// Class with helper methods for all export attributes
    /// </summary>
    public class ExportDataHelper
    {
        public static string GetFilePath(string exportLocation, string dataFileName, string extension)
        {
            string dataFileNameWithoutExt = Path.GetFileNameWithoutExtension(dataFileName);
            // Produces "_", year_month_day, a space, then time such as "14h05m09s". Invariant
            // culture keeps the digits and separators fixed.
            string fileDate = DateTime.Now.ToString("_yyyy_MM_dd HH\\hmm\\mss\\s", CultureInfo.InvariantCulture);
            string exportFileName = dataFileNameWithoutExt + fileDate + extension;
            return Path.Combine(exportLocation, exportFileName);
        }
    }
}
