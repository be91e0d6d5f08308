using System;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// Exports the data of the current group: creates the settings, writes the header and exports the data.
    /// </summary>
    public interface IExportDataController
    {
        /// <summary>
        /// Creates the settings of a C-scan export of a C-scan data source.
        /// </summary>
        ExportCScanDataSettings CreateExportCScanDataSettings(string exportLocation, string dataFileSaveName, DateTime dataFileSaveDate, int amplitudeMultiplier, int dataSourceIndex);

        /// <summary>
        /// Writes the header of a C-scan export.
        /// </summary>
        void WriteExportCScanHeader(ExportCScanDataSettings exportSettings);

        /// <summary>
        /// Exports C-scan data.
        /// </summary>
        void ExportCScanData(ExportCScanDataSettings exportSettings);

        /// <summary>
        /// Creates the settings of a B-scan export.
        /// </summary>
        ExportBScanDataSettings CreateExportBScanDataSettings(string exportLocation, string dataFileSaveName, DateTime dataFileSaveDate, int amplitudeMultiplier);

        /// <summary>
        /// Writes the header of a B-scan export.
        /// </summary>
        void WriteExportBScanHeader(ExportBScanDataSettings exportSettings);

        /// <summary>
        /// Exports B-scan data.
        /// </summary>
        void ExportBScanData(ExportBScanDataSettings exportSettings);
    }
}
