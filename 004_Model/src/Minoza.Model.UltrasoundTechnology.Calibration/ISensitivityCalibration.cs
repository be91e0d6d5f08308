namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A sensitivity calibration.
    /// </summary>
    public interface ISensitivityCalibration
    {
    }
}
