using BaseUtil.Net.Collections;
using Minoza.Model.Setup;

namespace Minoza.Model.Display.Palette
{
    /// <summary>
    /// The palettes of the application, by kind.
    /// </summary>
    public interface IPalettes
    {
        /// <summary>
        /// Gets the amplitude palettes.
        /// </summary>
        IObservableReadOnlyList<IPalette> AmplitudePalettes { get; }

        /// <summary>
        /// Gets the position palettes.
        /// </summary>
        IObservableReadOnlyList<IPalette> PositionPalettes { get; }

        /// <summary>
        /// Gets the TOFD palettes.
        /// </summary>
        IObservableReadOnlyList<IPalette> TofdPalettes { get; }

        /// <summary>
        /// Gets the total focusing method zone of influence palettes.
        /// </summary>
        IObservableReadOnlyList<IPalette> TFMZoneOfInfluencePalettes { get; }

        /// <summary>
        /// Gets the total focusing method amplitude palettes.
        /// </summary>
        IObservableReadOnlyList<IPalette> TFMAmplitudePalettes { get; }

        /// <summary>
        /// Gets the coupling check palettes.
        /// </summary>
        IObservableReadOnlyList<IPalette> CouplingCheckPalettes { get; }

        /// <summary>
        /// Replaces the palette of a kind at an index by the palette of a setup.
        /// </summary>
        void ApplySetup(PaletteSetup setup, PaletteType paletteType, int paletteIndex);
    }
}
