namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// How a position measured along the beam is corrected before it is reported.
    /// </summary>
    public enum UltrasoundPositionCorrectionType
    {
        /// <summary>
        /// Not corrected: the position as acquired.
        /// </summary>
        None,

        /// <summary>
        /// Same as <see cref="None"/>.
        /// </summary>
        Uncorrected = None,

        /// <summary>
        /// Same as <see cref="None"/>.
        /// </summary>
        Standard = None,

        /// <summary>
        /// Same as <see cref="None"/>.
        /// </summary>
        Milli = None,

        /// <summary>
        /// Same as <see cref="None"/>.
        /// </summary>
        PositionMilliMillimeter = None,

        /// <summary>
        /// Same as <see cref="None"/>.
        /// </summary>
        TemperatureMilliCelsius = None,

        /// <summary>
        /// Same as <see cref="None"/>.
        /// </summary>
        MATERIAL = None,

        /// <summary>
        /// Along the sound path.
        /// </summary>
        Total,

        /// <summary>
        /// Same as <see cref="Total"/>.
        /// </summary>
        ApparentPosition = Total,

        /// <summary>
        /// Same as <see cref="Total"/>.
        /// </summary>
        Half = Total,

        /// <summary>
        /// Same as <see cref="Total"/>.
        /// </summary>
        Third = Total,

        /// <summary>
        /// In true depth.
        /// </summary>
        Depth,

        /// <summary>
        /// Same as <see cref="Depth"/>.
        /// </summary>
        FixedTrueDepth = Depth,

        /// <summary>
        /// Same as <see cref="Depth"/>.
        /// </summary>
        BeamPathRefracted = Depth,

        /// <summary>
        /// On the surface, along the beam skew.
        /// </summary>
        BeamSkew
    }
}
