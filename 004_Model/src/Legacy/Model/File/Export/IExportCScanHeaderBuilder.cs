/*
 * Adds C-scan fields to the common export header fields, each returned as text: gate name, start,
 * length and level, bit depth, resolutions and thickness limits. Initialize takes the group, data
 * source and settings.
 */
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
	internal interface IExportCScanHeaderBuilder : IExportHeaderBuilder
	{
		void Initialize(IGroup group, CScanDataSource cscanDataSource, ExportCScanDataSettings exportSettings);

		string GetGateName();
		string GetCScanType();
		string GetGateStart();
		string GetGateLength();
		string GetGateLevel();
		string GetBitDepth();
		string GetThicknessResolution();
		string GetPositionResolution();
		string GetMinThickness();
		string GetMaxThickness();
	}
}
