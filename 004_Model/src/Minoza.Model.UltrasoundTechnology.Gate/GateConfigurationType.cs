namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// How a gate is positioned along the beam.
    /// </summary>
    public enum GateConfigurationType
    {
        /// <summary>
        /// Along the sound path, in time.
        /// </summary>
        SoundPath,

        /// <summary>
        /// Same as <see cref="SoundPath"/>.
        /// </summary>
        Relative = SoundPath,

        /// <summary>
        /// Same as <see cref="SoundPath"/>.
        /// </summary>
        Chord = SoundPath,

        /// <summary>
        /// Same as <see cref="SoundPath"/>.
        /// </summary>
        Pointed = SoundPath,

        /// <summary>
        /// In true depth, linear.
        /// </summary>
        TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        Linear = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        Absolute = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        Amplitude = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        Arc = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        PeakAmplitude = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        Basic = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        TwoPoints = TrueDepth
    }
}
