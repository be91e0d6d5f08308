namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The outcome of a sensitivity calibration.
    /// </summary>
    public class SensitivityCalibrationResult
    {
        /// <summary>
        /// The kinds of outcome of a sensitivity calibration.
        /// </summary>
        public enum ResultType
        {
            /// <summary>
            /// The sensitivity is calibrated.
            /// </summary>
            Success,

            /// <summary>
            /// The calibration failed.
            /// </summary>
            Error,

            /// <summary>
            /// The inputs or the result are not valid.
            /// </summary>
            InvalidInput,

            /// <summary>
            /// Same as <see cref="InvalidInput"/>.
            /// </summary>
            INVALID = InvalidInput,

            /// <summary>
            /// Not every section is calibrated.
            /// </summary>
            NOT_CALIBRATED,

            /// <summary>
            /// There is no data over the entire range.
            /// </summary>
            NO_DATA_OVER_THE_ENTIRE_RANGE
        }

        /// <summary>
        /// Gets or sets the outcome.
        /// </summary>
        public ResultType Type { get; set; }

        /// <summary>
        /// Gets or sets the error that made the calibration fail, if any.
        /// </summary>
        public System.Exception LastError { get; set; }
    }
}
