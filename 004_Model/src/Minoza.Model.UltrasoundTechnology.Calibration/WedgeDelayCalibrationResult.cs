using System;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The outcome of a wedge delay calibration.
    /// </summary>
    public class WedgeDelayCalibrationResult
    {
        /// <summary>
        /// The kinds of outcome of a wedge delay calibration.
        /// </summary>
        public enum ResultType
        {
            /// <summary>
            /// The wedge delay is calibrated.
            /// </summary>
            Successful,

            /// <summary>
            /// Same as <see cref="Successful"/>.
            /// </summary>
            Success = Successful,

            /// <summary>
            /// Same as <see cref="Successful"/>: nothing went wrong.
            /// </summary>
            None = Successful,

            /// <summary>
            /// The calibration failed.
            /// </summary>
            Failure,

            /// <summary>
            /// Same as <see cref="Failure"/>.
            /// </summary>
            Error = Failure,

            /// <summary>
            /// A gate is not ready (no position grabbed).
            /// </summary>
            GateError,

            /// <summary>
            /// The grabbed position is not valid.
            /// </summary>
            InvalidPosition,

            /// <summary>
            /// The echo envelope was not detected on every context.
            /// </summary>
            EnvelopeNotDetected
        }

        /// <summary>
        /// Gets or sets the outcome.
        /// </summary>
        public ResultType Type { get; set; }

        /// <summary>
        /// Gets or sets the error that made the calibration fail, if any.
        /// </summary>
        public Exception LastError { get; set; }
    }
}
