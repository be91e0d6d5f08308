// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A calibration result that keeps the inputs it was computed from and applies or cancels through the actions
    /// the calibration service gives it.
    /// </summary>
    public class ComputedCalibrationResult : ICalibrationResult
    {
        private readonly Action<IEnumerable<uint>, bool> _apply;
        private readonly Action _cancel;

        /// <summary>
        /// Creates a result computed from <paramref name="inputs"/>.
        /// </summary>
        public ComputedCalibrationResult(object inputs, bool isValid, Action<IEnumerable<uint>, bool> apply, Action cancel)
        {
            Inputs = inputs;
            IsValid = isValid;
            _apply = apply;
            _cancel = cancel;
        }

        /// <summary>
        /// The inputs the result was computed from.
        /// </summary>
        public object Inputs { get; }

        /// <inheritdoc/>
        public bool IsValid { get; }

        /// <summary>
        /// Whether the result is applied.
        /// </summary>
        public bool IsApplied { get; private set; }

        /// <inheritdoc/>
        public void Apply(IEnumerable<uint> contextIds = null, bool applyToEverything = false)
        {
            if (!IsValid)
            {
                return;
            }

            _apply?.Invoke(contextIds, applyToEverything);
            IsApplied = true;
        }

        /// <inheritdoc/>
        public void Cancel()
        {
            if (!IsApplied)
            {
                return;
            }

            _cancel?.Invoke();
            IsApplied = false;
        }
    }
}
