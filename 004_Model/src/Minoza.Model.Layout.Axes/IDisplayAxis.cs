using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// An axis as a scan shows it: its reference axis, its zoom, where it is docked and the elements drawn along it.
    /// </summary>
    public interface IDisplayAxis
    {
        /// <summary>
        /// Gets the axis shown.
        /// </summary>
        IAxis ReferenceAxis { get; }

        /// <summary>
        /// Gets the zoom of the axis.
        /// </summary>
        IAxisZoom Zoom { get; }

        /// <summary>
        /// Gets the elements drawn along the axis (ruler, zoom bar, palette bar).
        /// </summary>
        IObservableReadOnlyList<IDisplayAxisElement> Elements { get; }

        /// <summary>
        /// Gets the side of the scan where the axis is docked.
        /// </summary>
        IChoiceProperty<DockPosition> DockPosition { get; }

        /// <summary>
        /// Gets the side where the values of the axis start.
        /// </summary>
        IChoiceProperty<Direction> Direction { get; }

        /// <summary>
        /// Gets the orientation of the axis.
        /// </summary>
        IChoiceProperty<Orientation> Orientation { get; }
    }
}
