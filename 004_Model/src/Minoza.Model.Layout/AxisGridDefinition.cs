using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// How a grid divides an axis: its limits, its number of cells and the style of its lines.
    /// </summary>
    public class AxisGridDefinition
    {
        /// <summary>
        /// Gets or sets the axis divided.
        /// </summary>
        public IAxis AxisReference { get; set; }

        /// <summary>
        /// Gets or sets the first value of the grid.
        /// </summary>
        public INumericProperty<double> Start { get; set; }

        /// <summary>
        /// Gets or sets the last value of the grid.
        /// </summary>
        public INumericProperty<double> End { get; set; }

        /// <summary>
        /// Gets or sets the number of cells along the axis.
        /// </summary>
        public INumericProperty<int> CellQuantity { get; set; }

        /// <summary>
        /// Gets or sets the style of the lines between the cells.
        /// </summary>
        public LineStyle LineStyle { get; set; }

        /// <summary>
        /// Gets or sets the style of the lines at the limits of the grid.
        /// </summary>
        public LineStyle BoundaryLineStyle { get; set; }
    }
}
