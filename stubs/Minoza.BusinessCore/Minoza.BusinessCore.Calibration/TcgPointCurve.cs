// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using IReadOnlySizingPoint = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingPoint;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A TCG curve: the gain (dB) by time, a sizing curve.
    /// </summary>
    public sealed class TcgPointCurve : SizingCurve, ITimeCorrectedGainCurve
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TcgPointCurve"/> class with some points.
        /// </summary>
        /// <param name="points">The points (time, gain), in any order.</param>
        public TcgPointCurve(IEnumerable<IReadOnlySizingPoint> points)
            : base(points)
        {
        }

        /// <summary>
        /// Copies the curve.
        /// </summary>
        /// <returns>A curve of the same points.</returns>
        public TcgPointCurve Clone()
        {
            return new TcgPointCurve(Points);
        }
    }
}
