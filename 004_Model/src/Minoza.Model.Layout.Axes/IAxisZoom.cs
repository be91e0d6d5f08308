using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// The zoom and pan of an axis.
    /// </summary>
    public interface IAxisZoom
    {
        /// <summary>
        /// Gets the zoom factor (1 shows the whole axis).
        /// </summary>
        INumericProperty<double> ZoomFactor { get; }

        /// <summary>
        /// Gets the zoom as a percentage of the axis shown.
        /// </summary>
        INumericProperty<double> ZoomedInPercent { get; }

        /// <summary>
        /// Gets the pan factor.
        /// </summary>
        INumericProperty<double> PanFactor { get; }

        /// <summary>
        /// Gets the pan as a percentage.
        /// </summary>
        INumericProperty<double> PanPercent { get; }

        /// <summary>
        /// Gets whether the zoom can be locked.
        /// </summary>
        IValueProperty<bool> IsLockable { get; }

        /// <summary>
        /// Gets whether the axis can be zoomed.
        /// </summary>
        IValueProperty<bool> IsZoomable { get; }

        /// <summary>
        /// Gets the first value shown by the zoom.
        /// </summary>
        INumericProperty<double> ZoomStart { get; }

        /// <summary>
        /// Gets the last value shown by the zoom.
        /// </summary>
        INumericProperty<double> ZoomEnd { get; }

        /// <summary>
        /// Gets the value at the center of the zoom.
        /// </summary>
        INumericProperty<double> ZoomCenter { get; }

        /// <summary>
        /// Sets the zoom and the pan at once.
        /// </summary>
        /// <param name="zoomFactor">The zoom factor.</param>
        /// <param name="panFactor">The pan factor.</param>
        void SetZoomPan(double zoomFactor, double panFactor);

        /// <summary>
        /// Shows the whole axis again.
        /// </summary>
        void Reset();
    }
}
