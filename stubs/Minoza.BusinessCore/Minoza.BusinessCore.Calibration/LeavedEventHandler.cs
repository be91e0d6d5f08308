// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Handles the end of a calibration.
    /// </summary>
    public delegate void LeavedEventHandler();
}
