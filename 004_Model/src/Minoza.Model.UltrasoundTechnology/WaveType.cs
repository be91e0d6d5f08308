namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The kind of ultrasonic wave.
    /// </summary>
    public enum WaveType
    {
        /// <summary>
        /// Shear (transverse) wave.
        /// </summary>
        Shear,

        /// <summary>
        /// Same as <see cref="Shear"/>.
        /// </summary>
        Transverse = Shear,

        /// <summary>
        /// Same as <see cref="Shear"/>.
        /// </summary>
        ShearWave = Shear,

        /// <summary>
        /// Longitudinal wave.
        /// </summary>
        Longitudinal
    }
}
