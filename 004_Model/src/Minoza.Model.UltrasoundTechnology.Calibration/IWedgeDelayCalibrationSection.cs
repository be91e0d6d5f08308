using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A step of a wedge delay calibration.
    /// </summary>
    public interface IWedgeDelayCalibrationSection
    {
        /// <summary>
        /// Gets the gate a start.
        /// </summary>
        INumericProperty<double> GateAStart { get; }

        /// <summary>
        /// Gets the gate a width.
        /// </summary>
        INumericProperty<double> GateAWidth { get; }

        /// <summary>
        /// Computes the delay from the echo envelope grabbed over the beams of the section, and tries it out.
        /// </summary>
        /// <returns>The outcome.</returns>
        WedgeDelayCalibrationResult Calibrate();
    }
}
