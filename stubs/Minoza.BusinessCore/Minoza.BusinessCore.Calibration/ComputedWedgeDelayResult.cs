// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A wedge delay found from an echo time and the sound path it should have.
    /// </summary>
    public sealed class ComputedWedgeDelayResult : ComputedCalibrationResult, IWedgeDelayCalibrationResult
    {
        /// <summary>
        /// Creates the result of <paramref name="inputs"/>: the wedge delay correction, in seconds.
        /// </summary>
        public ComputedWedgeDelayResult(WedgeDelayCalibrationInputs inputs, bool isValid, double delayCorrection,
            Action<IEnumerable<uint>, bool> apply, Action cancel)
            : base(inputs, isValid, apply, cancel)
        {
            DelayCorrection = delayCorrection;
        }

        /// <summary>
        /// The correction added to the wedge delay, in seconds.
        /// </summary>
        public double DelayCorrection { get; }
    }
}
