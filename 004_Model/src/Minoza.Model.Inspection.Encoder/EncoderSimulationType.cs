namespace Minoza.Model.Inspection.Encoder
{
    /// <summary>
    /// How the encoders are simulated.
    /// </summary>
    public enum EncoderSimulationType
    {
        /// <summary>
        /// They are not simulated.
        /// </summary>
        None,

        /// <summary>
        /// They move at a constant speed.
        /// </summary>
        Constant,

        /// <summary>
        /// The user sets their positions.
        /// </summary>
        UserDefined
    }
}
