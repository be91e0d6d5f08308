namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// Which peak a gate measures.
    /// </summary>
    public enum GatePeakType
    {
        /// <summary>
        /// The first peak in the gate.
        /// </summary>
        FirstPeak,

        /// <summary>
        /// Same as <see cref="FirstPeak"/>.
        /// </summary>
        NoGatePeak = FirstPeak,

        /// <summary>
        /// The strongest peak in the gate.
        /// </summary>
        StrongestPeak,

        /// <summary>
        /// Same as <see cref="StrongestPeak"/>.
        /// </summary>
        FlankPeak = StrongestPeak,

        /// <summary>
        /// Same as <see cref="StrongestPeak"/>.
        /// </summary>
        MaximumPeak = StrongestPeak,

        /// <summary>
        /// Same as <see cref="StrongestPeak"/>.
        /// </summary>
        MaxPeak = StrongestPeak,

        /// <summary>
        /// Same as <see cref="StrongestPeak"/>.
        /// </summary>
        AbsPeak = StrongestPeak,

        /// <summary>
        /// Same as <see cref="StrongestPeak"/>.
        /// </summary>
        HighestPeakEdge = StrongestPeak
    }
}
