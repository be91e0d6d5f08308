using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Display.Palette
{
    /// <summary>
    /// The ranges the palettes of a group cover.
    /// </summary>
    public interface IPalettesState
    {
        /// <summary>
        /// Gets the start of the amplitude palette.
        /// </summary>
        INumericProperty<double> AmplitudePaletteStart { get; }

        /// <summary>
        /// Gets the end of the amplitude palette.
        /// </summary>
        INumericProperty<double> AmplitudePaletteEnd { get; }

        /// <summary>
        /// Gets the range of the amplitude palette.
        /// </summary>
        INumericProperty<double> AmplitudePaletteRange { get; }

        /// <summary>
        /// Gets the start of the distance palette.
        /// </summary>
        INumericProperty<double> DistancePaletteStart { get; }

        /// <summary>
        /// Gets the end of the distance palette.
        /// </summary>
        INumericProperty<double> DistancePaletteEnd { get; }

        /// <summary>
        /// Gets the range of the distance palette.
        /// </summary>
        INumericProperty<double> DistancePaletteRange { get; }

        /// <summary>
        /// Gets how the distance palette spreads its colours.
        /// </summary>
        IChoiceProperty<CScanPaletteMode> DistancePaletteMode { get; }
    }
}
