namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A wedge delay calibration.
    /// </summary>
    public interface IWedgeDelayCalibration
    {
    }
}
