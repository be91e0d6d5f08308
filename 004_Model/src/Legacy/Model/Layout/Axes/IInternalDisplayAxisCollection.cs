/*
 * Display axis collection with internal observable dictionaries: data axes keyed by axis type and
 * palette axes keyed by palette type.
 */
using BaseUtil.Net.Collections;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.Layout.Axes
{
	internal interface IInternalDisplayAxisCollection : IDisplayAxisCollection
	{
		IObservableDictionary<AxisType, IInternalDisplayAxis> InternalDataAxes { get; }
		IObservableDictionary<PaletteType, IInternalDisplayAxis> InternalPaletteAxes { get; }
	}
}
