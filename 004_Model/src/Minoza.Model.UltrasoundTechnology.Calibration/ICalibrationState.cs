using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// Which calibrations of a group are done.
    /// </summary>
    public interface ICalibrationState
    {
        /// <summary>
        /// Clears distance gain sizing calibration.
        /// </summary>
        void ClearDistanceGainSizingCalibration();

        /// <summary>
        /// Gets the velocity calibrated.
        /// </summary>
        IValueProperty<bool> VelocityCalibrated { get; }

        /// <summary>
        /// Gets the wedge delay calibrated.
        /// </summary>
        IValueProperty<bool> WedgeDelayCalibrated { get; }

        /// <summary>
        /// Gets the distance attenuation correction calibrated.
        /// </summary>
        IValueProperty<bool> DistanceAttenuationCorrectionCalibrated { get; }

        /// <summary>
        /// Gets the distance gain sizing calibrated.
        /// </summary>
        IValueProperty<bool> DistanceGainSizingCalibrated { get; }

        /// <summary>
        /// Gets the time corrected gain calibrated.
        /// </summary>
        IValueProperty<bool> TimeCorrectedGainCalibrated { get; }

        /// <summary>
        /// Gets the tofd wedge delay calibrated.
        /// </summary>
        IValueProperty<bool> TofdWedgeDelayCalibrated { get; }
    }
}
