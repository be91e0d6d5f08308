// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The gain corrections that bring the reflector of each context to the reference amplitude.
    /// </summary>
    public sealed class ComputedSensitivityResult : ComputedCalibrationResult, ISensitivityCalibrationResult
    {
        /// <summary>
        /// Creates the result: the gain correction of each context, in decibels.
        /// </summary>
        public ComputedSensitivityResult(object inputs, bool isValid, IReadOnlyDictionary<uint, double> gainCorrections,
            Action<IEnumerable<uint>, bool> apply, Action cancel)
            : base(inputs, isValid, apply, cancel)
        {
            GainCorrections = gainCorrections;
        }

        /// <summary>
        /// The gain correction of each context, in decibels.
        /// </summary>
        public IReadOnlyDictionary<uint, double> GainCorrections { get; }
    }
}
