// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// What a velocity calibration computed.
    /// </summary>
    public interface IVelocityCalibrationResult : ICalibrationResult
    {
        /// <summary>
        /// The velocity found, in millimetres per microsecond.
        /// </summary>
        double Velocity { get; }
    }
}
