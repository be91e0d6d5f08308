// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using UltrasoundFoundation;
using IReadOnlySizingCurve = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingCurve;
using IReadOnlySizingPoint = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingPoint;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A sizing curve of a context (DAC, DGS or TCG): its points by position, interpolated linearly between them. The engine
    /// keeps one of each kind per context; the calibrations set their points.
    /// </summary>
    public class SizingCurve : IReadOnlySizingCurve
    {
        private readonly List<IReadOnlySizingPoint> _points;

        /// <summary>
        /// Initializes a new instance of the <see cref="SizingCurve"/> class with some points.
        /// </summary>
        /// <param name="points">The points, in any order.</param>
        public SizingCurve(IEnumerable<IReadOnlySizingPoint> points)
        {
            _points = Copy(points);
        }

        /// <inheritdoc />
        public event Action Changed;

        /// <inheritdoc />
        public IReadOnlyList<IReadOnlySizingPoint> Points => _points;

        /// <summary>
        /// Adds a point at its place by position.
        /// </summary>
        /// <param name="position">The position of the point.</param>
        /// <param name="value">The value of the curve there.</param>
        /// <returns>The index of the point added.</returns>
        public int AddPoint(double position, double value)
        {
            var index = _points.FindIndex(point => point.Position > position);
            index = index < 0 ? _points.Count : index;
            _points.Insert(index, new TcgPoint(position, value));
            Changed?.Invoke();
            return index;
        }

        /// <summary>
        /// Replaces all the points of the curve.
        /// </summary>
        /// <param name="points">The new points, in any order; none leaves the curve empty.</param>
        public void SetPoints(IEnumerable<IReadOnlySizingPoint> points)
        {
            var copy = Copy(points);
            _points.Clear();
            _points.AddRange(copy);
            Changed?.Invoke();
        }

        /// <inheritdoc />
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

        private static List<IReadOnlySizingPoint> Copy(IEnumerable<IReadOnlySizingPoint> points)
        {
            return (points ?? Enumerable.Empty<IReadOnlySizingPoint>()).Select(point => (IReadOnlySizingPoint)new TcgPoint(point.Position, point.Value))
                                                                      .OrderBy(point => point.Position).ToList();
        }
    }
}
