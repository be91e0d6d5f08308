// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A velocity found from two echoes.
    /// </summary>
    public sealed class ComputedVelocityResult : ComputedCalibrationResult, IVelocityCalibrationResult
    {
        /// <summary>
        /// Creates the result of <paramref name="inputs"/>: the velocity, in metres per second.
        /// </summary>
        public ComputedVelocityResult(VelocityCalibrationInputs inputs, bool isValid, double velocity, Action<IEnumerable<uint>, bool> apply, Action cancel)
            : base(inputs, isValid, apply, cancel)
        {
            Velocity = velocity;
        }

        /// <inheritdoc/>
        public double Velocity { get; }
    }
}
