using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// An element drawn along a display axis: a ruler, a zoom bar or a palette bar, and the indicators on it.
    /// </summary>
    public interface IDisplayAxisElement
    {
        /// <summary>
        /// Gets the order of the element from the scan outwards.
        /// </summary>
        int DockOrder { get; }

        /// <summary>
        /// Gets whether the element is shown.
        /// </summary>
        IValueProperty<bool> IsActive { get; }

        /// <summary>
        /// Gets the ruler, or null.
        /// </summary>
        IRuler Ruler { get; }

        /// <summary>
        /// Gets the zoom bar, or null.
        /// </summary>
        IZoomBar ZoomBar { get; }

        /// <summary>
        /// Gets the palette bar, or null.
        /// </summary>
        IPaletteBar PaletteBar { get; }

        /// <summary>
        /// Gets whether the element has a ruler.
        /// </summary>
        bool HasRuler { get; }

        /// <summary>
        /// Gets whether the element has a zoom bar.
        /// </summary>
        bool HasZoomBar { get; }

        /// <summary>
        /// Gets whether the element has a palette bar.
        /// </summary>
        bool HasPaletteBar { get; }

        /// <summary>
        /// Gets whether the gate indicators are shown on the element.
        /// </summary>
        bool ShowGateIndicators { get; }

        /// <summary>
        /// Gets the indicators shown on the element.
        /// </summary>
        IObservableReadOnlyList<IAxisIndicator> Indicators { get; }
    }
}
