// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A time corrected gain curve: gains at times along the A-scan.
    /// </summary>
    public interface ITimeCorrectedGainCurve
    {
        /// <summary>
        /// The points, by increasing time: the time in seconds and the gain in decibels.
        /// </summary>
        IReadOnlyList<KeyValuePair<double, double>> Points { get; }
    }
}
