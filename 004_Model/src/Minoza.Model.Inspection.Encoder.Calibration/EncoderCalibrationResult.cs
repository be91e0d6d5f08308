namespace Minoza.Model.Inspection.Encoder.Calibration
{
    /// <summary>
    /// The outcome of an encoder calibration, with the resolution limits when it failed.
    /// </summary>
    public sealed class EncoderCalibrationResult
    {
        private EncoderCalibrationResult(EncoderCalibrateResultType type, double minimumResolution, double maximumResolution)
        {
            Type = type;
            MinimumResolution = minimumResolution;
            MaximumResolution = maximumResolution;
        }

        /// <summary>
        /// Gets the outcome.
        /// </summary>
        public EncoderCalibrateResultType Type { get; }

        /// <summary>
        /// Gets the smallest resolution allowed, in the system unit (NaN after a success).
        /// </summary>
        public double MinimumResolution { get; }

        /// <summary>
        /// Gets the largest resolution allowed, in the system unit (NaN after a success).
        /// </summary>
        public double MaximumResolution { get; }

        /// <summary>
        /// Creates the result of a successful calibration.
        /// </summary>
        /// <returns>The result.</returns>
        public static EncoderCalibrationResult CreateSuccess()
        {
            return new EncoderCalibrationResult(EncoderCalibrateResultType.Success, double.NaN, double.NaN);
        }

        /// <summary>
        /// Creates the result of a failed calibration.
        /// </summary>
        /// <param name="type">The outcome.</param>
        /// <param name="minimumResolution">The smallest resolution allowed.</param>
        /// <param name="maximumResolution">The largest resolution allowed.</param>
        /// <returns>The result.</returns>
        public static EncoderCalibrationResult CreateError(EncoderCalibrateResultType type, double minimumResolution, double maximumResolution)
        {
            return new EncoderCalibrationResult(type, minimumResolution, maximumResolution);
        }
    }
}
