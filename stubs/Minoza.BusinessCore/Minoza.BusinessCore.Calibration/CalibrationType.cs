// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The calibrations of a group.
    /// </summary>
    public enum CalibrationType
    {
        /// <summary>
        /// No calibration.
        /// </summary>
        None,

        /// <summary>
        /// The sensitivity and velocity calibrations together.
        /// </summary>
        SensitivityVelocity,

        /// <summary>
        /// The wedge delay calibration.
        /// </summary>
        Wedge,

        /// <summary>
        /// The transducer (wedge) delay calibration (same as <see cref="Wedge"/>).
        /// </summary>
        TransducerDelay = Wedge,

        /// <summary>
        /// The sensitivity calibration alone.
        /// </summary>
        SENSITIVITY_CALIBRATION,

        /// <summary>
        /// The velocity calibration alone.
        /// </summary>
        VelocityCalibration,

        /// <summary>
        /// The time corrected gain calibration.
        /// </summary>
        TimeCorrectedGain
    }
}
