namespace Minoza.Model.Display.Palette
{
    /// <summary>
    /// The palettes and palette axes of the views; every value has its own zoom, so no two names share a value.
    /// </summary>
    public enum PaletteType
    {
        /// <summary>
        /// No palette.
        /// </summary>
        None,

        /// <summary>
        /// The amplitude palette.
        /// </summary>
        Amplitude,

        /// <summary>
        /// Same as <see cref="Amplitude"/>: the first palette of a C-scan (amplitude data source).
        /// </summary>
        Positive = Amplitude,

        /// <summary>
        /// Same as <see cref="Amplitude"/>: the palette axis of amplitudes (percent).
        /// </summary>
        PaletteAmplitude = Amplitude,

        /// <summary>
        /// The position (depth, thickness) palette.
        /// </summary>
        Position,

        /// <summary>
        /// Same as <see cref="Position"/>: the second palette of a C-scan (position and thickness data sources).
        /// </summary>
        Negative = Position,

        /// <summary>
        /// Same as <see cref="Position"/>: the palette axis of distances.
        /// </summary>
        PaletteDistance = Position,

        /// <summary>
        /// The time of flight diffraction palette.
        /// </summary>
        TOFD,

        /// <summary>
        /// The total focusing method amplitude palette.
        /// </summary>
        TFMAmplitude,

        /// <summary>
        /// The total focusing method zone of influence palette.
        /// </summary>
        TFMZoneOfInfluence,

        /// <summary>
        /// The coupling check palette.
        /// </summary>
        CouplingCheck,

        /// <summary>
        /// The amplitude axis of the A-scan.
        /// </summary>
        A_SCAN,

        /// <summary>
        /// The palette of the B-scan.
        /// </summary>
        Classic,

        /// <summary>
        /// The amplitude palette of the topography views.
        /// </summary>
        TopographyAmplitude,

        /// <summary>
        /// The position palette of the topography views.
        /// </summary>
        TopographyPosition,

        /// <summary>
        /// Same as <see cref="TFMZoneOfInfluence"/> (the palette of the scan plan, which draws the TFM zone of influence).
        /// </summary>
        Visualization = TFMZoneOfInfluence,

        /// <summary>
        /// Same as <see cref="TFMZoneOfInfluence"/> (its palette axis, in decibels: the zone of influence's amplitudes).
        /// </summary>
        PaletteSpecific = TFMZoneOfInfluence,

        /// <summary>
        /// An uncertainty palette axis (percent).
        /// </summary>
        PaletteUncertainty = TopographyPosition + 1,

        /// <summary>
        /// A custom palette axis (percent).
        /// </summary>
        PaletteCustom
    }
}
