/*
 * Creates header writers: one kind for C-scan exports and one for B-scan exports.
 */
namespace Minoza.Model.File.Export
{
	internal interface IExportDataHeaderWriterFactory
	{
		IExportCScanHeaderWriter CreateExportCScanHeaderWriter();
		IExportBScanHeaderWriter CreateExportBScanHeaderWriter();
	}
}
