using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// The zoom bar of a display axis.
    /// </summary>
    public interface IZoomBar
    {
        /// <summary>
        /// Gets the zoom factor of the axis.
        /// </summary>
        INumericProperty<double> ZoomFactor { get; }

        /// <summary>
        /// Gets the pan factor of the axis.
        /// </summary>
        INumericProperty<double> PanFactor { get; }

        /// <summary>
        /// Gets whether the axis can be zoomed.
        /// </summary>
        IValueProperty<bool> IsZoomable { get; }
    }
}
