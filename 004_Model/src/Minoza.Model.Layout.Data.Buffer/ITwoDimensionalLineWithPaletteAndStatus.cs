using System.Collections.Generic;

namespace Minoza.Model.Layout.Data.Buffer
{
    /// <summary>
    /// A line of colored points of a data buffer, with the status of each point.
    /// </summary>
    public interface ITwoDimensionalLineWithPaletteAndStatus : ITwoDimensionalLineWithPalette
    {
        /// <summary>
        /// Gets the status of each point.
        /// </summary>
        IReadOnlyList<IDataStatus> DataStatuses { get; }
    }
}
