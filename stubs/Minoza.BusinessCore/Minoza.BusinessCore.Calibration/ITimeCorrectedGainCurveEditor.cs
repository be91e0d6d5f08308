// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using IReadOnlySizingCurve = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingCurve;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Edits the time corrected gain curve of a context.
    /// </summary>
    public interface ITimeCorrectedGainCurveEditor
    {
        /// <summary>
        /// The curve edited.
        /// </summary>
        IReadOnlySizingCurve Curve { get; }

        /// <summary>
        /// Whether the curve may take one more point.
        /// </summary>
        bool CanAddPoint();
    }
}
