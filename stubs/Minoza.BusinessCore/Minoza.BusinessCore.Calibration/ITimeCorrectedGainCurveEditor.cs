// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Edits the time corrected gain curve of a context.
    /// </summary>
    public interface ITimeCorrectedGainCurveEditor
    {
        /// <summary>
        /// Whether the curve may take one more point.
        /// </summary>
        bool CanAddPoint();
    }
}
