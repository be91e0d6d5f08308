namespace Minoza.BusinessCore.Setup.Enums
{
    /// <summary>
    /// Ultrasonic technology
    /// </summary>
    public enum Technology
    {
        /// <summary>
        /// Conventional ultrasound technology
        /// </summary>
        ConventionalUltrasound,

        /// <summary>
        /// Phased array technology
        /// </summary>
        PhasedArrayUltrasound,

        /// <summary>
        /// Full matrix technology
        /// </summary>
        FullMatrixCaptureUltrasound
    }
}
