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
    }
}
