namespace Minoza.Model.Data
{
    /// <summary>
    /// The kind of data a C-scan holds: amplitudes or positions.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Amplitudes (no echo type).
        /// </summary>
        Amplitude,

        /// <summary>
        /// Same as <see cref="Amplitude"/>.
        /// </summary>
        Peak = Amplitude,

        /// <summary>
        /// Same as <see cref="Amplitude"/>.
        /// </summary>
        AttenuationCorrection = Amplitude,

        /// <summary>
        /// Positions (with an echo type).
        /// </summary>
        Position,

        /// <summary>
        /// Same as <see cref="Position"/>.
        /// </summary>
        Distance = Position,

        /// <summary>
        /// Same as <see cref="Position"/>.
        /// </summary>
        Envelope = Position,

        /// <summary>
        /// Same as <see cref="Position"/>.
        /// </summary>
        AmplitudeVsDistance = Position,

        /// <summary>
        /// The pulse data.
        /// </summary>
        Pulse
    }
}
