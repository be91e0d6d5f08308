// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using UltrasoundFoundation;
using IReadOnlySizingPoint = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingPoint;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Keeps the points of a time corrected gain curve, by increasing time.
    /// </summary>
    public sealed class TcgPointCurve : ITimeCorrectedGainCurve
    {
        private readonly List<IReadOnlySizingPoint> _points;

        /// <summary>
        /// Creates a curve of <paramref name="points"/> (time in seconds, gain in decibels).
        /// </summary>
        public TcgPointCurve(IEnumerable<IReadOnlySizingPoint> points)
        {
            _points = points.Select(point => (IReadOnlySizingPoint)new TcgPoint(point.Position, point.Value)).OrderBy(point => point.Position).ToList();
        }

        /// <inheritdoc/>
        public event Action Changed;

        /// <inheritdoc/>
        public IReadOnlyList<IReadOnlySizingPoint> Points => _points;

        /// <summary>
        /// Adds a point and returns its index.
        /// </summary>
        public int AddPoint(double time, double gain)
        {
            var index = _points.FindIndex(point => point.Position > time);
            index = index < 0 ? _points.Count : index;
            _points.Insert(index, new TcgPoint(time, gain));
            Changed?.Invoke();
            return index;
        }

        /// <summary>
        /// Gives the gain at <paramref name="position"/> (a time in seconds), linear between the points; out of range
        /// before the first point and after the last one.
        /// </summary>
        public SizingCurveInterpolationResult Interpolate(double position, CurveType curveType, out double amplitude)
        {
            amplitude = 0.0;
            if (_points.Count == 0 || position < _points[0].Position || position > _points[_points.Count - 1].Position)
            {
                return SizingCurveInterpolationResult.OutOfRange;
            }

            var above = _points.FindIndex(point => point.Position >= position);
            var upper = _points[above];
            var lower = _points[Math.Max(above - 1, 0)];
            amplitude = upper.Position == lower.Position
                ? upper.Value
                : lower.Value + ((position - lower.Position) / (upper.Position - lower.Position) * (upper.Value - lower.Value));
            return SizingCurveInterpolationResult.Success;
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
