using System;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The outcome of a velocity calibration.
    /// </summary>
    public class VelocityCalibrationResult
    {
        /// <summary>
        /// The kinds of outcome of a velocity calibration.
        /// </summary>
        public enum ResultType
        {
            /// <summary>
            /// The velocity is calibrated.
            /// </summary>
            Successful,

            /// <summary>
            /// Same as <see cref="Successful"/>.
            /// </summary>
            Ok = Successful,

            /// <summary>
            /// The calibration failed.
            /// </summary>
            Error,

            /// <summary>
            /// The calibration gave an invalid velocity.
            /// </summary>
            Invalid,

            /// <summary>
            /// The two echoes are at the same position.
            /// </summary>
            Identical,

            /// <summary>
            /// The grabbed position is not valid.
            /// </summary>
            InvalidPosition,

            /// <summary>
            /// No position was grabbed.
            /// </summary>
            PositionNotGrabbed,

            /// <summary>
            /// Not enough positions were grabbed.
            /// </summary>
            TooFewPositions,

            /// <summary>
            /// The amplitude of the reference wall echo is too low.
            /// </summary>
            ReferenceWallAmplitudeTooLow,

            /// <summary>
            /// The gate on the reference wall is too wide.
            /// </summary>
            ReferenceWallGateTooWide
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
