// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The curves of a time corrected gain calibration at one step.
    /// </summary>
    public sealed class TcgCalibrationResult : ComputedCalibrationResult, ITimeCorrectedGainCalibrationResult
    {
        /// <summary>
        /// Creates the result holding <paramref name="curves"/>.
        /// </summary>
        public TcgCalibrationResult(IReadOnlyDictionary<uint, ITimeCorrectedGainCurve> curves, bool isValid, Action<IEnumerable<uint>, bool> apply, Action cancel)
            : base(curves, isValid, apply, cancel)
        {
            Curves = curves;
        }

        /// <inheritdoc/>
        public IReadOnlyDictionary<uint, ITimeCorrectedGainCurve> Curves { get; }
    }
}
