using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A velocity calibration: the echoes of two reflectors at known distances, grabbed in the gates A and B, give the velocity.
    /// </summary>
    public interface IVelocityCalibration
    {
        /// <summary>
        /// Gets how the reflector distances are measured (sound path or depth).
        /// </summary>
        IChoiceProperty<EchoType> EchoType { get; }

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
        /// Gets the velocity of the group.
        /// </summary>
        INumericProperty<double> CurrentVelocity { get; }

        /// <summary>
        /// Gets the velocity the calibration found.
        /// </summary>
        INumericProperty<double> CalibratedVelocity { get; }

        /// <summary>
        /// Gets whether the velocity of the group is calibrated.
        /// </summary>
        IValueProperty<bool> IsCalibrated { get; }

        /// <summary>
        /// Keeps the velocity found.
        /// </summary>
        void AcceptCalibration();

        /// <summary>
        /// Drops the calibration of the group.
        /// </summary>
        void Reset();
    }
}
