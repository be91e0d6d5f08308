// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The curves a time corrected gain calibration holds.
    /// </summary>
    public interface ITimeCorrectedGainCalibrationResult : ICalibrationResult
    {
        /// <summary>
        /// The curve of each context, by context identifier.
        /// </summary>
        IReadOnlyDictionary<uint, ITimeCorrectedGainCurve> Curves { get; }
    }
}
