using BaseUtil.Net.Unit;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// An axis of exported data: its unit, start, end, resolution and number of cells.
    /// </summary>
    public class AxisSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisSettings"/> class.
        /// </summary>
        public AxisSettings(UnitType unit, double start, double end, double resolution, int cellQuantity)
        {
            Unit = unit;
            Start = start;
            End = end;
            Resolution = resolution;
            CellQuantity = cellQuantity;
        }

        /// <summary>
        /// Gets the unit of the axis.
        /// </summary>
        public UnitType Unit { get; }

        /// <summary>
        /// Gets the start of the axis.
        /// </summary>
        public double Start { get; }

        /// <summary>
        /// Gets the end of the axis.
        /// </summary>
        public double End { get; }

        /// <summary>
        /// Gets the resolution of the axis.
        /// </summary>
        public double Resolution { get; }

        /// <summary>
        /// Gets the number of cells of the axis.
        /// </summary>
        public int CellQuantity { get; }
    }
}
