using System;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The outcome of adding a point to a curve that corrects the signal by position (TCG).
    /// </summary>
    public sealed class SignalCorrectionByPositionAddPointResult
    {
        /// <summary>
        /// The kinds of outcome.
        /// </summary>
        public enum ResultType
        {
            /// <summary>
            /// The point is added.
            /// </summary>
            Success,

            /// <summary>
            /// No point can be added: the signal is saturated or the curve is full.
            /// </summary>
            CannotAddPointsBecauseOverSaturation,

            /// <summary>
            /// The position of the point conflicts with an existing point.
            /// </summary>
            UnableToAddPointPositionToConflicted,

            /// <summary>
            /// The gain slope to the new point is too steep.
            /// </summary>
            GainSlope,

            /// <summary>
            /// The curve must be calibrated before points are added.
            /// </summary>
            RequiredCaliberationMessage
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalCorrectionByPositionAddPointResult"/> class.
        /// </summary>
        public SignalCorrectionByPositionAddPointResult(ResultType type, Exception error)
        {
            Type = type;
            Error = error;
        }

        /// <summary>
        /// Gets the outcome.
        /// </summary>
        public ResultType Type { get; }

        /// <summary>
        /// Gets the error that stopped the point from being added, if any.
        /// </summary>
        public Exception Error { get; }
    }
}
