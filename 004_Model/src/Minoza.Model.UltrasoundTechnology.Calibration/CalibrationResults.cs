namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The outcome of a position grab that runs the velocity and wedge delay calibrations.
    /// </summary>
    public class CalibrationResults
    {
        /// <summary>
        /// The kinds of outcome.
        /// </summary>
        public enum ResultType
        {
            /// <summary>
            /// The calibrations succeeded.
            /// </summary>
            Success,

            /// <summary>
            /// The velocity calibration failed.
            /// </summary>
            VelocityCalibrationFailed,

            /// <summary>
            /// The velocity calibration succeeded; the wedge delay was not calibrated.
            /// </summary>
            VelocityCalibrationSuccessful,

            /// <summary>
            /// The position grabbed for the velocity is not valid.
            /// </summary>
            VelocityInvalidPosition,

            /// <summary>
            /// The amplitude of the reference wall echo is too low.
            /// </summary>
            ReferenceWallAmplitudeTooLow
        }

        /// <summary>
        /// Gets or sets the outcome.
        /// </summary>
        public ResultType Type { get; set; }
    }
}
