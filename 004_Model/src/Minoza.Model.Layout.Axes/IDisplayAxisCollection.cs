using System.Collections.Generic;
using BaseUtil.Net.Collections;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// The display axes of a scan: its data axes and its palette axes.
    /// </summary>
    public interface IDisplayAxisCollection
    {
        /// <summary>
        /// Gets the data axes by axis type.
        /// </summary>
        IObservableReadOnlyDictionary<AxisType, IDisplayAxis> DataAxes { get; }

        /// <summary>
        /// Gets the palette axes by palette type.
        /// </summary>
        IObservableReadOnlyDictionary<PaletteType, IDisplayAxis> PaletteAxes { get; }

        /// <summary>
        /// Gets whether one of the axes can be zoomed.
        /// </summary>
        bool ContainZoomableAxis { get; }

        /// <summary>
        /// Finds the data axes of an orientation.
        /// </summary>
        /// <param name="orientation">The orientation looked for.</param>
        /// <returns>The data axes of that orientation.</returns>
        IEnumerable<IDisplayAxis> FindOrientedDataDisplayAxes(Orientation orientation);

        /// <summary>
        /// Gets the one data axis of an orientation.
        /// </summary>
        /// <param name="orientation">The orientation looked for.</param>
        /// <returns>The data axis of that orientation.</returns>
        IDisplayAxis GetFirstOrientedDataDisplayAxis(Orientation orientation);
    }
}
