using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// Tells which calibrations are about to be lost; a handler sets <see cref="AbortAction"/> to keep them.
    /// </summary>
    public class LosingCalibrationEventArguments
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LosingCalibrationEventArguments"/> class.
        /// </summary>
        public LosingCalibrationEventArguments(IEnumerable<CalibrationType> calibrations)
        {
            Calibrations = (calibrations ?? Enumerable.Empty<CalibrationType>()).ToList();
        }

        /// <summary>
        /// Gets the calibrations about to be lost.
        /// </summary>
        public IReadOnlyList<CalibrationType> Calibrations { get; }

        /// <summary>
        /// Gets or sets whether the action that loses the calibrations is aborted.
        /// </summary>
        public bool AbortAction { get; set; }
    }
}
