// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A distance amplitude correction calibration from points the user enters.
    /// </summary>
    public interface IManualDacCalibration
    {
    }
}
