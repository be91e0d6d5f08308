/*
 * Adds B-scan fields to the common export header fields: B-scan type, ultrasound axis start, count
 * and resolution, and amplitude limits, scale and unit. Initialize takes the group and settings.
 */
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
	internal interface IExportBScanHeaderBuilder : IExportHeaderBuilder
	{
		void Initialize(IGroup group, ExportBScanDataSettings exportSettings);

		string GetBScanType();
		string GetUSoundStart();
		string GetUSoundQty();
		string GetUSoundResolution();
		string GetAmplitudeMinimum();
		string GetAmplitudeMaximum();
		string GetAmplitudeScale();
		string GetAmplitudeUnit();
	}
}
