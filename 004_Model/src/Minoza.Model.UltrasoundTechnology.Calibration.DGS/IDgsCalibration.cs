namespace Minoza.Model.UltrasoundTechnology.Calibration.DGS
{
    /// <summary>
    /// A DGS (distance gain size) calibration.
    /// </summary>
    public interface IDgsCalibration
    {
    }
}
