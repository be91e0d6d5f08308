/*
 * Supplies, as strings, the header fields shared by both export kinds: data file name and date,
 * group, focal law, and the scan, index and amplitude axes.
 */
namespace Minoza.Model.File.Export
{
	internal interface IExportHeaderBuilder
	{
		string GetDataFileName();
		string GetDataFileDate();
		string GetGroupName();
		string GetFocalLaw();
		string GetScanStart();
		string GetScanQty();
		string GetScanResolution();
		string GetIndexStart();
		string GetIndexQty();
		string GetIndexResolution();
		string GetAmplitudeStart();
		string GetAmplitudeEnd();
		string GetAmplitudeResolution();
	}
}
