namespace Minoza.Model.File.Export
{
    /// <summary>
    /// Builds the settings of a B-scan export.
    /// </summary>
    internal interface IExportBScanDataSettingsBuilder : IExportDataSettingsBuilder<ExportBScanDataSettings>
    {
    }
}
