// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using IReadOnlySizingCurve = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingCurve;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A time corrected gain curve: gains at times along the A-scan. Its points, by increasing time, give the time in
    /// seconds as position and the gain in decibels as value.
    /// </summary>
    public interface ITimeCorrectedGainCurve : IReadOnlySizingCurve
    {
    }
}
