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
    }
}
