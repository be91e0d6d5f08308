// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// What the instrument's time corrected gain can do.
    /// </summary>
    public interface ITimeCorrectedGainCapabilities
    {
        /// <summary>
        /// The smallest time between two points, in seconds.
        /// </summary>
        double MinimumTimeStep { get; }

        /// <summary>
        /// The steepest gain slope, in decibels per second.
        /// </summary>
        double MaximumSlope { get; }
    }
}
