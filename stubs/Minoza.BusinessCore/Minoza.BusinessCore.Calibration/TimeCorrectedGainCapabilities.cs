// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Keeps what a time corrected gain mode of the instrument can do.
    /// </summary>
    public sealed class TimeCorrectedGainCapabilities : ITimeCorrectedGainCapabilities
    {
        /// <summary>
        /// Creates the capabilities.
        /// </summary>
        public TimeCorrectedGainCapabilities(double minimumTimeStep, double maximumSlope)
        {
            MinimumTimeStep = minimumTimeStep;
            MaximumSlope = maximumSlope;
        }

        /// <inheritdoc/>
        public double MinimumTimeStep { get; }

        /// <inheritdoc/>
        public double MaximumSlope { get; }
    }
}
