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
    }
}
