namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A velocity calibration.
    /// </summary>
    public interface IVelocityCalibration
    {
    }
}
