/*
 * Writes the header of a C-scan export for a group, its data source and its settings.
 */
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
	internal interface IExportCScanHeaderWriter
	{
		void WriteHeader(IGroup group, CScanDataSource cscanDataSource, ExportCScanDataSettings exportSettings);
	}
}
