namespace Minoza.Model.Setup.Layout.Scan.Descriptors
{
    /// <summary>
    /// The color palettes of the scans (saved form of the model's Display.Palette.PaletteType).
    /// </summary>
    public enum PaletteType
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Amplitude.</summary>
        Amplitude,

        /// <summary>Position.</summary>
        Position,

        /// <summary>TOFD.</summary>
        TOFD,

        /// <summary>TFMAmplitude.</summary>
        TFMAmplitude,

        /// <summary>TFMZone Of Influence.</summary>
        TFMZoneOfInfluence,

        /// <summary>Coupling Check.</summary>
        CouplingCheck,

        /// <summary>A SCAN.</summary>
        A_SCAN,

        /// <summary>Classic.</summary>
        Classic,

        /// <summary>Topography Amplitude.</summary>
        TopographyAmplitude,

        /// <summary>Topography Position.</summary>
        TopographyPosition,

        /// <summary>Positive.</summary>
        Positive,

        /// <summary>Negative.</summary>
        Negative,

        /// <summary>Visualization.</summary>
        Visualization,

        /// <summary>Palette Amplitude.</summary>
        PaletteAmplitude,

        /// <summary>Palette Distance.</summary>
        PaletteDistance,

        /// <summary>Palette Uncertainty.</summary>
        PaletteUncertainty,

        /// <summary>Palette Specific.</summary>
        PaletteSpecific,

        /// <summary>Palette Custom.</summary>
        PaletteCustom,

        /// <summary>Same as Amplitude.</summary>
        Colors = Amplitude,

        /// <summary>Same as Position.</summary>
        AmplitudeAndPhase = Position,

        /// <summary>Same as TFMAmplitude.</summary>
        TotalFocusingMethod = TFMAmplitude,

        /// <summary>Top.</summary>
        Top,

        /// <summary>Bottom.</summary>
        Bottom,

        /// <summary>Left.</summary>
        Left,

        /// <summary>Right.</summary>
        Right,

        /// <summary>Mask.</summary>
        Mask,

        /// <summary>Setup.</summary>
        Setup
    }
}
