using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// The colored lines of a scan for one data cycle, with their axes.
    /// </summary>
    public interface ITwoDimensionalCycleWithPalette
    {
        /// <summary>
        /// Gets the lines by identifier.
        /// </summary>
        IReadOnlyDictionary<int, ITwoDimensionalLineWithPalette> Lines { get; }

        /// <summary>
        /// Gets the horizontal axis of the lines.
        /// </summary>
        IAxis XAxis { get; }

        /// <summary>
        /// Gets the vertical axis of the lines.
        /// </summary>
        IAxis YAxis { get; }
    }
}
