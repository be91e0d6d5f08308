// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using System.Linq;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Keeps the points of a time corrected gain curve, by increasing time.
    /// </summary>
    public sealed class TcgPointCurve : ITimeCorrectedGainCurve
    {
        private readonly List<KeyValuePair<double, double>> _points;

        /// <summary>
        /// Creates a curve of <paramref name="points"/> (time in seconds, gain in decibels).
        /// </summary>
        public TcgPointCurve(IEnumerable<KeyValuePair<double, double>> points)
        {
            _points = points.OrderBy(point => point.Key).ToList();
        }

        /// <inheritdoc/>
        public IReadOnlyList<KeyValuePair<double, double>> Points => _points;

        /// <summary>
        /// Adds a point and returns its index.
        /// </summary>
        public int AddPoint(double time, double gain)
        {
            var index = _points.FindIndex(point => point.Key > time);
            index = index < 0 ? _points.Count : index;
            _points.Insert(index, new KeyValuePair<double, double>(time, gain));
            return index;
        }

        /// <summary>
        /// Creates an independent copy of the curve.
        /// </summary>
        public TcgPointCurve Clone()
        {
            return new TcgPointCurve(_points);
        }
    }
}
