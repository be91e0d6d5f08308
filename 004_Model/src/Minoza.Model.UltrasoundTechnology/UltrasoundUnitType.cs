namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The kind of unit in which ultrasound positions are expressed.
    /// </summary>
    public enum UltrasoundUnitType
    {
        /// <summary>
        /// Inspection units: distances in the specimen.
        /// </summary>
        Inspection,

        /// <summary>
        /// Same as <see cref="Inspection"/>.
        /// </summary>
        Decibel = Inspection,

        /// <summary>
        /// Ultrasound units: time of flight (full path).
        /// </summary>
        Ultrasound,

        /// <summary>
        /// Same as <see cref="Ultrasound"/>.
        /// </summary>
        Time = Ultrasound,

        /// <summary>
        /// Same as <see cref="Ultrasound"/>.
        /// </summary>
        VelocityTimeOfFlight = Ultrasound,

        /// <summary>
        /// Same as <see cref="Ultrasound"/>.
        /// </summary>
        Vel = Ultrasound
    }
}
