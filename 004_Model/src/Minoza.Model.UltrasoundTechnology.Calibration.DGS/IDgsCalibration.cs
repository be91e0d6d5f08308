namespace Minoza.Model.UltrasoundTechnology.Calibration.DGS
{
    /// <summary>
    /// A DGS (distance gain size) calibration, which can be left before it ends.
    /// </summary>
    public interface IDgsCalibration : ILeavable
    {
    }
}
