namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The position of a gate: its start, width and threshold.
    /// </summary>
    internal struct GatePositions
    {
        /// <summary>
        /// Gets or sets the start of the gate.
        /// </summary>
        public double Start { get; set; }

        /// <summary>
        /// Gets or sets the width of the gate.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the threshold of the gate.
        /// </summary>
        public double Threshold { get; set; }
    }
}
