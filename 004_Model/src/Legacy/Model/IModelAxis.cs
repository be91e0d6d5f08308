/*
 * Pairs an axis's discrete limits with its zoomed limits and its zoom-pan control.
 */
using BaseUtil.Net.Data;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model
{
	internal interface IModelAxis
	{
		IReadOnlyDiscreteAxis Limits { get; }
		IReadOnlyAxis ZoomedLimits { get; }
		IZoomPan Zoom { get; }
	}
}
