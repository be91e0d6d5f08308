using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A sensitivity calibration: the echoes of a reference reflector on the beams, brought to the reference amplitude.
    /// </summary>
    public interface ISensitivityCalibration
    {
        /// <summary>
        /// Gets the amplitude the echoes of the reference reflector are brought to.
        /// </summary>
        INumericProperty<double> ReferenceAmplitude { get; }

        /// <summary>
        /// Gets the section calibrated (one over all the beams).
        /// </summary>
        IChoiceProperty<ISensitivityCalibrationSection> Section { get; }

        /// <summary>
        /// Gets whether the sensitivity of the group is calibrated.
        /// </summary>
        IValueProperty<bool> IsCalibrated { get; }

        /// <summary>
        /// Puts the results of the sections together.
        /// </summary>
        /// <returns>The outcome.</returns>
        SensitivityCalibrationResult FinishCalibration();

        /// <summary>
        /// Keeps the gains found.
        /// </summary>
        void AcceptCalibration();

        /// <summary>
        /// Drops the calibration of the group.
        /// </summary>
        void Reset();
    }
}
