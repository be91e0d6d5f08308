using System.Collections.Generic;
using BaseUtil.Net.Data;

namespace Minoza.Model.Layout.Data.Buffer
{
    /// <summary>
    /// The colored lines of a data buffer with the status of their points, with the axes of the whole buffer and of
    /// the window shown.
    /// </summary>
    public interface ITwoDimensionalCycleWithPaletteAndStatus
    {
        /// <summary>
        /// Gets the columns of the buffer.
        /// </summary>
        IReadOnlyList<ITwoDimensionalLineWithPaletteAndStatus> Lines { get; }

        /// <summary>
        /// Gets the horizontal axis of the buffer.
        /// </summary>
        IAxis XAxis { get; }

        /// <summary>
        /// Gets the vertical axis of the buffer.
        /// </summary>
        IAxis YAxis { get; }

        /// <summary>
        /// Gets the horizontal axis of the window shown.
        /// </summary>
        IReadOnlyAxis WindowXAxis { get; }

        /// <summary>
        /// Gets the vertical axis of the window shown.
        /// </summary>
        IReadOnlyAxis WindowYAxis { get; }
    }
}
