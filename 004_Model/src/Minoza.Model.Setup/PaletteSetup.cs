using System.Collections.Generic;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// A color palette: its colors as hexadecimal strings.
    /// </summary>
    public class PaletteSetup
    {
        /// <summary>
        /// Gets or sets the colors of the palette, from the lowest value to the highest.
        /// </summary>
        public List<string> MainColors { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the colors given to the special values (no data, saturation...).
        /// </summary>
        public List<string> SpecialColors { get; set; } = new List<string>();

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return SetupEquality.AreEqual(this, obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return SetupEquality.GetHashCode(this);
        }
    }
}
