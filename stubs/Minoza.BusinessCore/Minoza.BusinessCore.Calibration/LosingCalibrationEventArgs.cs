// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Tells that a change is about to lose calibrations, and lets the listener confirm or abort the change.
    /// </summary>
    public sealed class LosingCalibrationEventArgs : EventArgs
    {
        private readonly Action _confirm;
        private readonly Action _abort;

        /// <summary>
        /// Creates the arguments for losing <paramref name="whichCalibrations"/>.
        /// </summary>
        public LosingCalibrationEventArgs(IEnumerable<CalibrationType> whichCalibrations, Action confirm, Action abort)
        {
            WhichCalibrations = (whichCalibrations ?? Enumerable.Empty<CalibrationType>()).ToList();
            _confirm = confirm;
            _abort = abort;
        }

        /// <summary>
        /// The calibrations that would be lost.
        /// </summary>
        public IReadOnlyList<CalibrationType> WhichCalibrations { get; }

        /// <summary>
        /// Lets the change happen.
        /// </summary>
        public void ConfirmAction()
        {
            _confirm?.Invoke();
        }

        /// <summary>
        /// Cancels the change.
        /// </summary>
        public void AbortAction()
        {
            _abort?.Invoke();
        }
    }
}
