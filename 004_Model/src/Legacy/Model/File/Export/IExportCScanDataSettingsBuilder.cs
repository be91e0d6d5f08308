/*
 * Extends the generic settings builder for C-scan exports with two extra steps: filling in gate
 * information from a C-scan data source and preparing the position converter.
 */
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
	internal interface IExportCScanDataSettingsBuilder : IExportDataSettingsBuilder<ExportCScanDataSettings>
	{
		void InitializeGatesInfo(ExportCScanDataSettings settings, CScanDataSource cscanDataSource);
		void InitializePositionConverter(ExportCScanDataSettings exportSettings);
	}
}
