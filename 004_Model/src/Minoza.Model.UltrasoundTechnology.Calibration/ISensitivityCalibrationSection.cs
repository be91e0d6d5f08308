using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A step of a sensitivity calibration.
    /// </summary>
    public interface ISensitivityCalibrationSection
    {
        /// <summary>
        /// Gets the can calibrate.
        /// </summary>
        IValueProperty<bool> CanCalibrate { get; }

        /// <summary>
        /// Gets the last context.
        /// </summary>
        IContextSelector LastContext { get; }

        /// <summary>
        /// Gets the section index.
        /// </summary>
        int SectionIndex { get; }

        /// <summary>
        /// Gets the start of the gate A.
        /// </summary>
        INumericProperty<double> GateAStart { get; }

        /// <summary>
        /// Gets the width of the gate A.
        /// </summary>
        INumericProperty<double> GateAWidth { get; }

        /// <summary>
        /// Gets whether the section is calibrated.
        /// </summary>
        IValueProperty<bool> IsCalibrated { get; }

        /// <summary>
        /// Computes the gains of the beams of the section from the echo envelope grabbed, and tries them out.
        /// </summary>
        /// <returns>The outcome.</returns>
        SensitivityCalibrationResult Calibrate();
    }
}
