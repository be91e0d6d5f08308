namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// The signal polarity a gate detects.
    /// </summary>
    public enum GateSignalPolarity
    {
        /// <summary>
        /// The positive part of the signal.
        /// </summary>
        PositiveEdge,

        /// <summary>
        /// Same as <see cref="PositiveEdge"/>.
        /// </summary>
        PositivePolarity = PositiveEdge,

        /// <summary>
        /// The negative part of the signal.
        /// </summary>
        NegativeEdge,

        /// <summary>
        /// Either part of the signal.
        /// </summary>
        EitherEdge
    }
}
