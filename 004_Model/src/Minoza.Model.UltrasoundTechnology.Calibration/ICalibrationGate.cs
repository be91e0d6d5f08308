using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A gate used by a calibration.
    /// </summary>
    public interface ICalibrationGate
    {
        /// <summary>
        /// Gets the start.
        /// </summary>
        INumericProperty<double> Start { get; }

        /// <summary>
        /// Gets the threshold.
        /// </summary>
        INumericProperty<double> Threshold { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        INumericProperty<double> Width { get; }

        /// <summary>
        /// Gets whether a valid position was grabbed in the gate.
        /// </summary>
        IValueProperty<bool> PositionGrabbed { get; }

        /// <summary>
        /// Grabs the position the gate measures, and calibrates once the calibration has what it needs.
        /// </summary>
        /// <returns>The outcome.</returns>
        CalibrationResults GrabPosition();
    }
}
