/*
 * Creates the settings builders used for C-scan and for B-scan data exports.
 */
namespace Minoza.Model.File.Export
{
	internal interface IExportDataSettingsBuilderFactory
	{
		IExportCScanDataSettingsBuilder CreateExportCScanDataSettingsBuilder();
		IExportBScanDataSettingsBuilder CreateExportBScanDataSettingsBuilder();
	}
}
