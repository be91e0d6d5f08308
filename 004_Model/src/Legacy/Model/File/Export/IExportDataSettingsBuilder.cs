/*
 * Creates export settings of a type derived from ExportDataSettings and fills in their scan axis,
 * index axis and pairs of data layer and context id.
 */
using System;

namespace Minoza.Model.File.Export
{
	internal interface IExportDataSettingsBuilder<TSettings> where TSettings : ExportDataSettings
	{
		TSettings CreateSettings(string exportLocation, string dataFileName, DateTime dataFileDate, int amplitudeMultipier);
		void InitializeScanAxis(TSettings settings);
		void InitializeIndexAxis(TSettings settings);
		void InitializeDataLayerContextIdPair(TSettings exportSettings);
	}
}
