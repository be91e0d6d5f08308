namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// How the A-scan signal is rectified.
    /// </summary>
    public enum RectificationType
    {
        /// <summary>
        /// No rectification: the RF signal.
        /// </summary>
        NoRectification,

        /// <summary>
        /// Same as <see cref="NoRectification"/>.
        /// </summary>
        Rf = NoRectification,

        /// <summary>
        /// Same as <see cref="NoRectification"/>.
        /// </summary>
        RF = NoRectification,

        /// <summary>
        /// Same as <see cref="NoRectification"/>.
        /// </summary>
        WITH_RF = NoRectification,

        /// <summary>
        /// Same as <see cref="NoRectification"/>.
        /// </summary>
        NONE = NoRectification,

        /// <summary>
        /// Same as <see cref="NoRectification"/>.
        /// </summary>
        Radio = NoRectification,

        /// <summary>
        /// Same as <see cref="NoRectification"/> (the complete, bipolar signal: the scans draw it with the TOFD palette, the
        /// rectified signals with the amplitude palette).
        /// </summary>
        Complete = NoRectification,

        /// <summary>
        /// The positive half wave.
        /// </summary>
        PositiveHalfWave,

        /// <summary>
        /// Same as <see cref="PositiveHalfWave"/>.
        /// </summary>
        HalfSinePositive = PositiveHalfWave,

        /// <summary>
        /// The negative half wave.
        /// </summary>
        NegativeHalfWave,

        /// <summary>
        /// Same as <see cref="NegativeHalfWave"/>.
        /// </summary>
        HalfSineNegative = NegativeHalfWave,

        /// <summary>
        /// The full wave (absolute value).
        /// </summary>
        Absolute,

        /// <summary>
        /// Same as <see cref="Absolute"/>.
        /// </summary>
        FullSine = Absolute
    }
}
