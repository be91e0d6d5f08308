// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
using System;

namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// A straight segment between two points. Immutable.
    /// </summary>
    public class LineSegment : ISegment
    {
        private const double Tolerance = 1e-9;

        /// <summary>Creates the segment from <paramref name="firstPoint"/> to <paramref name="secondPoint"/>.</summary>
        public LineSegment(Point firstPoint, Point secondPoint)
        {
            FirstPoint = firstPoint ?? throw new ArgumentNullException(nameof(firstPoint));
            SecondPoint = secondPoint ?? throw new ArgumentNullException(nameof(secondPoint));
        }

        /// <inheritdoc/>
        public Point FirstPoint { get; }

        /// <inheritdoc/>
        public Point SecondPoint { get; }

        /// <inheritdoc/>
        public Point MiddlePoint => FirstPoint.Plus(SecondPoint.Minus(FirstPoint).Scale(0.5));

        /// <inheritdoc/>
        public ISegment Transform(TransformationMatrix matrix)
        {
            return new LineSegment(FirstPoint.Transform(matrix), SecondPoint.Transform(matrix));
        }

        /// <inheritdoc/>
        public ISegment Inverse()
        {
            return new LineSegment(SecondPoint, FirstPoint);
        }

        /// <summary>
        /// Gets the point where this segment crosses <paramref name="other"/>: none when they miss each other or are
        /// parallel, else the one point they share (ends included).
        /// </summary>
        public IntersectionResult CalculateIntersection(LineSegment other)
        {
            Vector d1 = SecondPoint.Minus(FirstPoint);
            Vector d2 = other.SecondPoint.Minus(other.FirstPoint);
            Vector r = FirstPoint.Minus(other.FirstPoint);
            double a = Vector.Dot(d1, d1);
            double b = Vector.Dot(d1, d2);
            double c = Vector.Dot(d2, d2);
            double d = Vector.Dot(d1, r);
            double e = Vector.Dot(d2, r);
            double denominator = a * c - b * b;
            double scale = Math.Max(1.0, Math.Max(a, c));
            if (a == 0 || c == 0 || Math.Abs(denominator) <= Tolerance * scale * scale)
            {
                return new IntersectionResult(Array.Empty<Point>());
            }

            // Parameters of the closest points of the two lines.
            double s = (b * e - c * d) / denominator;
            double t = (a * e - b * d) / denominator;
            const double parameterTolerance = 1e-12;
            if (s < -parameterTolerance || s > 1 + parameterTolerance || t < -parameterTolerance || t > 1 + parameterTolerance)
            {
                return new IntersectionResult(Array.Empty<Point>());
            }

            Point onThis = FirstPoint.Plus(d1.Scale(s));
            Point onOther = other.FirstPoint.Plus(d2.Scale(t));
            double lengthScale = Math.Max(1.0, Math.Sqrt(scale));
            if (!onThis.IsCloseTo(onOther, Tolerance * lengthScale))
            {
                return new IntersectionResult(Array.Empty<Point>());
            }

            return new IntersectionResult(new[] { onThis });
        }
    }
}
