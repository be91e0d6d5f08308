namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// The signal event a gate detects.
    /// </summary>
    public enum GateEventType
    {
        /// <summary>
        /// The signal crosses the gate threshold (edge).
        /// </summary>
        Crossing,

        /// <summary>
        /// Same as <see cref="Crossing"/>.
        /// </summary>
        Edge = Crossing,

        /// <summary>
        /// Same as <see cref="Crossing"/>.
        /// </summary>
        RisingFlank = Crossing,

        /// <summary>
        /// Same as <see cref="Crossing"/>.
        /// </summary>
        Positive = Crossing,

        /// <summary>
        /// Same as <see cref="Crossing"/>.
        /// </summary>
        Threshold = Crossing,

        /// <summary>
        /// Same as <see cref="Crossing"/>.
        /// </summary>
        NoGate = Crossing,

        /// <summary>
        /// The signal peak within the gate.
        /// </summary>
        Flank,

        /// <summary>
        /// Same as <see cref="Flank"/>.
        /// </summary>
        Peak = Flank,

        /// <summary>
        /// Same as <see cref="Flank"/>.
        /// </summary>
        Maximum = Flank,

        /// <summary>
        /// Same as <see cref="Flank"/>.
        /// </summary>
        Amplitude = Flank,

        /// <summary>
        /// Same as <see cref="Flank"/>.
        /// </summary>
        FirstPeak = Flank,

        /// <summary>
        /// Same as <see cref="Flank"/>.
        /// </summary>
        Bidirectional = Flank,

        /// <summary>
        /// Same as <see cref="Flank"/>.
        /// </summary>
        Negative = Flank,

        /// <summary>
        /// Same as <see cref="Flank"/>.
        /// </summary>
        FrontDet = Flank,

        /// <summary>
        /// Same as <see cref="Flank"/>.
        /// </summary>
        PeakEcho = Flank
    }
}
