namespace Minoza.Model.Inspection.Encoder
{
    /// <summary>
    /// The kinds of encoders.
    /// </summary>
    public enum EncoderType
    {
        /// <summary>
        /// No encoder.
        /// </summary>
        None,

        /// <summary>
        /// A linear encoder.
        /// </summary>
        Line,

        /// <summary>
        /// An angular encoder.
        /// </summary>
        Angular,

        /// <summary>
        /// A Hall effect encoder.
        /// </summary>
        Hall,

        /// <summary>
        /// A wheel encoder of a scanner preset.
        /// </summary>
        Encoder,

        /// <summary>
        /// A stepped (compound) encoder of a scanner preset.
        /// </summary>
        CompoundEncoder
    }
}
