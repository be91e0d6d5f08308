using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A velocity and wedge delay calibration done together: the echoes of two reflectors grabbed in the gates A and I.
    /// </summary>
    public interface ICombinableCalibration
    {
        /// <summary>
        /// Gets whether the velocity is calibrated.
        /// </summary>
        IValueProperty<bool> PerformVelocity { get; }

        /// <summary>
        /// Gets whether the wedge delay is calibrated.
        /// </summary>
        IValueProperty<bool> PerformWedgeDelay { get; }

        /// <summary>
        /// Gets the distance of the first reflector.
        /// </summary>
        INumericProperty<double> FirstEcho { get; }

        /// <summary>
        /// Gets the distance of the second reflector.
        /// </summary>
        INumericProperty<double> SecondEcho { get; }

        /// <summary>
        /// Gets the gate on the first echo.
        /// </summary>
        ICalibrationGate GateA { get; }

        /// <summary>
        /// Gets the gate on the second echo.
        /// </summary>
        ICalibrationGate GateB { get; }

        /// <summary>
        /// Gets the velocity the calibration found.
        /// </summary>
        INumericProperty<double> CalibratedVelocity { get; }

        /// <summary>
        /// Gets whether the velocity of the group is calibrated.
        /// </summary>
        IValueProperty<bool> IsVelocityCalibrated { get; }

        /// <summary>
        /// Gets whether the wedge delay of the group is calibrated.
        /// </summary>
        IValueProperty<bool> IsWedgeDelayCalibrated { get; }

        /// <summary>
        /// Keeps the velocity and wedge delay found.
        /// </summary>
        void AcceptCalibration();

        /// <summary>
        /// Drops the calibrations of the group.
        /// </summary>
        void Reset();
    }
}
