using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// The zoom of a scan over its horizontal and its vertical axes at once.
    /// </summary>
    public interface IMultiAxisZoom
    {
        /// <summary>
        /// Gets whether the zooming mode is on.
        /// </summary>
        IValueProperty<bool> IsZoomingModeEnabled { get; }

        /// <summary>
        /// Gets the zoom factor of the horizontal axis.
        /// </summary>
        INumericProperty<double> HorizontalZoomFactor { get; }

        /// <summary>
        /// Gets the pan factor of the horizontal axis.
        /// </summary>
        INumericProperty<double> HorizontalPanFactor { get; }

        /// <summary>
        /// Gets whether the horizontal axis can be zoomed.
        /// </summary>
        IValueProperty<bool> IsHorizontalAxisZoomable { get; }

        /// <summary>
        /// Gets the direction of the horizontal axis.
        /// </summary>
        IValueProperty<Direction> HorizontalAxisDirection { get; }

        /// <summary>
        /// Gets the zoom factor of the vertical axis.
        /// </summary>
        INumericProperty<double> VerticalZoomFactor { get; }

        /// <summary>
        /// Gets the pan factor of the vertical axis.
        /// </summary>
        INumericProperty<double> VerticalPanFactor { get; }

        /// <summary>
        /// Gets whether the vertical axis can be zoomed.
        /// </summary>
        IValueProperty<bool> IsVerticalAxisZoomable { get; }

        /// <summary>
        /// Gets the direction of the vertical axis.
        /// </summary>
        IValueProperty<Direction> VerticalAxisDirection { get; }

        /// <summary>
        /// Sets the zoom and the pan of both axes.
        /// </summary>
        /// <param name="horizontalZoomFactor">The horizontal zoom factor.</param>
        /// <param name="horizontalPanFactor">The horizontal pan factor.</param>
        /// <param name="verticalZoomFactor">The vertical zoom factor.</param>
        /// <param name="verticalPanFactor">The vertical pan factor.</param>
        void SetAll(double horizontalZoomFactor, double horizontalPanFactor, double verticalZoomFactor, double verticalPanFactor);

        /// <summary>
        /// Shows both axes whole again.
        /// </summary>
        void ResetAll();
    }
}
