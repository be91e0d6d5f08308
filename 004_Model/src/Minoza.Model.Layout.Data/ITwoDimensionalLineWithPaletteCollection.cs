using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// The lines of one context of a formation.
    /// </summary>
    public interface ITwoDimensionalLineWithPaletteCollection
    {
        /// <summary>
        /// Gets the lines by identifier.
        /// </summary>
        IReadOnlyDictionary<int, ITwoDimensionalLineWithPalette> Lines { get; }
    }
}
