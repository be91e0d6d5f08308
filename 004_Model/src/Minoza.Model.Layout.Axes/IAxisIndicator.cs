using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// A colored mark at a position of an axis.
    /// </summary>
    public interface IAxisIndicator
    {
        /// <summary>
        /// Gets the color of the mark.
        /// </summary>
        Color Color { get; }

        /// <summary>
        /// Gets the position of the mark on the axis.
        /// </summary>
        INumericProperty<double> Position { get; }
    }
}
