using System.Collections.Generic;

namespace Minoza.Model.Display.Palette
{
    /// <summary>
    /// A palette: its main colours and its special colours.
    /// </summary>
    public interface IPalette
    {
        /// <summary>
        /// Gets the main colours.
        /// </summary>
        IReadOnlyList<IPaletteColor> MainColors { get; }

        /// <summary>
        /// Gets the special colours.
        /// </summary>
        IReadOnlyList<IPaletteColor> SpecialColors { get; }
    }
}
