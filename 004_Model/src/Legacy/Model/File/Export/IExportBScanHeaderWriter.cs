/*
 * Writes the header of a B-scan export for a group and its export settings.
 */
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
	internal interface IExportBScanHeaderWriter
	{
		void WriteHeader(IGroup group, ExportBScanDataSettings exportSettings);
	}
}
