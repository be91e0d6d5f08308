namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The calibrations of the model: which are available, starting and ending them.
    /// </summary>
    public interface ICalibrationModel
    {
    }
}
