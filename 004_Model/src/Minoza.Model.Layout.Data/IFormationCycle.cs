using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// The colored lines of a formation for one data cycle, by context, with their axes.
    /// </summary>
    public interface IFormationCycle
    {
        /// <summary>
        /// Gets the lines of each context by context identifier.
        /// </summary>
        IReadOnlyDictionary<int, ITwoDimensionalLineWithPaletteCollection> LineCollections { get; }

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
