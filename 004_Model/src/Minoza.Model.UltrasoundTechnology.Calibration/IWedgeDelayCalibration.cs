using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A wedge delay calibration: the echo of a reflector at a known depth or sound path, over the beams, gives the delay.
    /// </summary>
    public interface IWedgeDelayCalibration
    {
        /// <summary>
        /// Gets how the reflector distance is measured (depth or sound path).
        /// </summary>
        IChoiceProperty<EchoType> EchoType { get; }

        /// <summary>
        /// Gets the depth of the reflector.
        /// </summary>
        INumericProperty<double> DepthEcho { get; }

        /// <summary>
        /// Gets the sound path (radius) of the reflector.
        /// </summary>
        INumericProperty<double> RadiusEcho { get; }

        /// <summary>
        /// Gets whether the wedge delay of the group is calibrated.
        /// </summary>
        IValueProperty<bool> IsCalibrated { get; }

        /// <summary>
        /// Starts the calibration over the beams: its first section.
        /// </summary>
        /// <returns>The section.</returns>
        IWedgeDelayCalibrationSection GetFirstSection();

        /// <summary>
        /// Keeps the delay found.
        /// </summary>
        void AcceptCalibration();

        /// <summary>
        /// Drops the calibration of the group.
        /// </summary>
        void Reset();
    }
}
