namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The kinds of calibration the model offers.
    /// </summary>
    public enum CalibrationType
    {
        /// <summary>
        /// No calibration.
        /// </summary>
        None,

        /// <summary>
        /// Encoder calibration.
        /// </summary>
        Encoders,

        /// <summary>
        /// Velocity calibration.
        /// </summary>
        Velocity,

        /// <summary>
        /// Wedge delay calibration.
        /// </summary>
        WedgeDelay,

        /// <summary>
        /// Same as <see cref="WedgeDelay"/>.
        /// </summary>
        Wedge = WedgeDelay,

        /// <summary>
        /// Sensitivity calibration.
        /// </summary>
        Sensitivity,

        /// <summary>
        /// Same as <see cref="Sensitivity"/>.
        /// </summary>
        SensitivityVelocity = Sensitivity,

        /// <summary>
        /// Time corrected gain (TCG) calibration.
        /// </summary>
        TimeCorrectedGain,

        /// <summary>
        /// Distance amplitude curve (DAC) calibration on the gate A.
        /// </summary>
        DacGateA
    }
}
