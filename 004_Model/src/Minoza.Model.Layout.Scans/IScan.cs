using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// A scan of a layout: its display axes, its zoom and its cursors.
    /// </summary>
    public interface IScan : IScanBase
    {
        /// <summary>
        /// Gets the display axes of the scan.
        /// </summary>
        IDisplayAxisCollection DisplayAxes { get; }

        /// <summary>
        /// Gets the zoom of the scan.
        /// </summary>
        IMultiAxisZoom Zoom { get; }

        /// <summary>
        /// Gets the cursors of the scan.
        /// </summary>
        IObservableReadOnlyList<ICursor> Cursors { get; }

        /// <summary>
        /// Gets whether the zooming mode of the scan is on.
        /// </summary>
        IValueProperty<bool> IsZoomingModeEnabled { get; }

        /// <summary>
        /// Gets the zoom of the palette, or null.
        /// </summary>
        IBoundedValue<double> PaletteZoom { get; }

        /// <summary>
        /// Gets the pan of the palette, or null.
        /// </summary>
        IBoundedValue<double> PalettePan { get; }

        /// <summary>
        /// Gets whether the scan follows the current group.
        /// </summary>
        bool UseCurrentGroup { get; }
    }
}
