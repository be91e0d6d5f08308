namespace Minoza.Model.Inspection.Encoder
{
    /// <summary>
    /// The counting direction of an encoder.
    /// </summary>
    public enum Polarity
    {
        /// <summary>
        /// Counts up when moving forward.
        /// </summary>
        Forward,

        /// <summary>
        /// Same as <see cref="Forward"/>.
        /// </summary>
        Positive = Forward,

        /// <summary>
        /// Counts down when moving forward.
        /// </summary>
        Backward
    }
}
