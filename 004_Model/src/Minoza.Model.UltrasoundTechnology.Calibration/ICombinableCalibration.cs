namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A velocity and wedge delay calibration done together.
    /// </summary>
    public interface ICombinableCalibration
    {
    }
}
