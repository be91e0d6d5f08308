// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// What a wedge delay calibration computed.
    /// </summary>
    public interface IWedgeDelayCalibrationResult : ICalibrationResult
    {
    }
}
