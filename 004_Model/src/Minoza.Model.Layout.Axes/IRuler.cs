using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// The graduated ruler of a display axis.
    /// </summary>
    public interface IRuler
    {
        /// <summary>
        /// Gets the first value of the ruler.
        /// </summary>
        INumericProperty<double> Start { get; }

        /// <summary>
        /// Gets the length of the ruler.
        /// </summary>
        INumericProperty<double> Range { get; }

        /// <summary>
        /// Gets the last value of the ruler.
        /// </summary>
        INumericProperty<double> End { get; }

        /// <summary>
        /// Gets the ratio of the ruler where the zoom starts.
        /// </summary>
        INumericProperty<double> ZoomedStartRatio { get; }

        /// <summary>
        /// Gets the ratio of the ruler where the zoom ends.
        /// </summary>
        INumericProperty<double> ZoomedEndRatio { get; }

        /// <summary>
        /// Gets the zoom factor of the axis.
        /// </summary>
        INumericProperty<double> ZoomFactor { get; }

        /// <summary>
        /// Gets the pan factor of the axis.
        /// </summary>
        INumericProperty<double> PanFactor { get; }

        /// <summary>
        /// Gets whether the ticks are shown.
        /// </summary>
        IValueProperty<bool> ShowTicks { get; }

        /// <summary>
        /// Gets the color of the ruler.
        /// </summary>
        IValueProperty<Color> Color { get; }

        /// <summary>
        /// Gets the color of the ruler's text.
        /// </summary>
        IValueProperty<Color> TextColor { get; }
    }
}
