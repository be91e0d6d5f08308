// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// What an encoder calibration computed from a number of steps and the distance travelled.
    /// </summary>
    public sealed class EncoderCalibrationResult
    {
        /// <summary>
        /// Creates a result.
        /// </summary>
        public EncoderCalibrationResult(EncoderCalibrateResultType type, double resolution, Polarity polarity, double minimumResolution, double maximumResolution)
        {
            Type = type;
            Resolution = resolution;
            Polarity = polarity;
            MinimumResolution = minimumResolution;
            MaximumResolution = maximumResolution;
        }

        /// <summary>
        /// The outcome of the computation.
        /// </summary>
        public EncoderCalibrateResultType Type { get; }

        /// <summary>
        /// The resolution found, in steps per millimetre.
        /// </summary>
        public double Resolution { get; }

        /// <summary>
        /// The counting direction found.
        /// </summary>
        public Polarity Polarity { get; }

        /// <summary>
        /// The smallest resolution the encoder accepts, in steps per millimetre.
        /// </summary>
        public double MinimumResolution { get; }

        /// <summary>
        /// The largest resolution the encoder accepts, in steps per millimetre.
        /// </summary>
        public double MaximumResolution { get; }
    }
}
