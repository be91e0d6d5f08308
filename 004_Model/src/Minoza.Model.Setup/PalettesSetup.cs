using System.Collections.Generic;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The color palettes of a setup, by kind of data; the first palette of each list is the one in use.
    /// </summary>
    public class PalettesSetup
    {
        /// <summary>
        /// Gets or sets the palettes of the amplitude data.
        /// </summary>
        public List<PaletteSetup> AmplitudePalettes { get; set; } = new List<PaletteSetup>();

        /// <summary>
        /// Gets or sets the palettes of the position (depth) data.
        /// </summary>
        public List<PaletteSetup> PositionPalettes { get; set; } = new List<PaletteSetup>();

        /// <summary>
        /// Gets or sets the palettes of the time-of-flight diffraction data.
        /// </summary>
        public List<PaletteSetup> TofdPalettes { get; set; } = new List<PaletteSetup>();

        /// <summary>
        /// Gets or sets the palettes of the total focusing method zone of influence.
        /// </summary>
        public List<PaletteSetup> TFMZoneOfInfluencePalettes { get; set; } = new List<PaletteSetup>();

        /// <summary>
        /// Gets or sets the palettes of the total focusing method amplitude data.
        /// </summary>
        public List<PaletteSetup> TFMAmplitudePalettes { get; set; } = new List<PaletteSetup>();

        /// <summary>
        /// Gets or sets the palettes of the coupling check data.
        /// </summary>
        public List<PaletteSetup> CouplingCheckPalettes { get; set; } = new List<PaletteSetup>();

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
