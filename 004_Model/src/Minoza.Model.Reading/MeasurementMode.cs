namespace Minoza.Model.Reading
{
    /// <summary>
    /// The measurement modes the readings are grouped by; the reading source knows each by the member's name.
    /// </summary>
    public enum MeasurementMode
    {
        /// <summary>
        /// Conventional ultrasound (pulse echo).
        /// </summary>
        UT,

        /// <summary>
        /// Phased array.
        /// </summary>
        PA,

        /// <summary>
        /// Total focusing method.
        /// </summary>
        TFM,

        /// <summary>
        /// Time of flight diffraction.
        /// </summary>
        TOFD
    }
}
