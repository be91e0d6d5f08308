namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// How the transducers of a group pulse and receive.
    /// </summary>
    public enum TransceiverMode
    {
        /// <summary>
        /// The same transducer pulses and receives.
        /// </summary>
        PulseEcho,

        /// <summary>
        /// One transducer pulses, another receives (pitch and catch, TOFD).
        /// </summary>
        PitchCatch,

        /// <summary>
        /// Same as <see cref="PitchCatch"/>.
        /// </summary>
        Tofd = PitchCatch,

        /// <summary>
        /// Same as <see cref="PitchCatch"/>.
        /// </summary>
        TOFD = PitchCatch,

        /// <summary>
        /// Same as <see cref="PitchCatch"/>.
        /// </summary>
        Twin = PitchCatch
    }
}
