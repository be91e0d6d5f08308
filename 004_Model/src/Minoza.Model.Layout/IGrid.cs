using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.Colors;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// The grid drawn over a scan.
    /// </summary>
    public interface IGrid
    {
        /// <summary>
        /// Gets whether the grid is shown.
        /// </summary>
        IValueProperty<bool> IsVisible { get; }

        /// <summary>
        /// Gets the color of the grid.
        /// </summary>
        IValueProperty<AscanGridColorType> Color { get; }

        /// <summary>
        /// Gets how the grid divides the horizontal axis.
        /// </summary>
        AxisGridDefinition HorizontalAxisDefinition { get; }

        /// <summary>
        /// Gets how the grid divides the vertical axis.
        /// </summary>
        AxisGridDefinition VerticalAxisDefinition { get; }
    }
}
