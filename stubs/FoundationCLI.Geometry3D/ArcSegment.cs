// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
using System;

namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// An arc of circle around <see cref="Centroid"/>, in the plane normal to <see cref="PlaneNormal"/>. Angles are
    /// measured in that plane from <see cref="RadialOrientation"/>, growing towards
    /// <c>RadialOrientation × PlaneNormal</c>; the arc runs from <see cref="FirstAngle"/> up to <see cref="LastAngle"/>.
    /// A full circle runs from 0 to 360 degrees; any other arc is kept with a last angle below 360 degrees.
    /// Immutable.
    /// </summary>
    public class ArcSegment : ISegment
    {
        private const double FullTurn = 2 * Math.PI;

        // The unit vectors of the arc's plane: angle 0, and angle 90 degrees.
        private readonly Vector _u;
        private readonly Vector _v;

        /// <summary>Creates the arc from its angles.</summary>
        /// <param name="centroid">The centre of the circle.</param>
        /// <param name="radius">The radius.</param>
        /// <param name="planeNormal">The normal of the circle's plane.</param>
        /// <param name="radialOrientation">The direction of angle 0, in the plane.</param>
        /// <param name="firstAngle">Where the arc starts.</param>
        /// <param name="lastAngle">Where the arc ends, turning from <paramref name="firstAngle"/> in the growing
        /// direction of the angles (the same angle, or 360 degrees more: a full circle).</param>
        public ArcSegment(Point centroid, double radius, Vector planeNormal, Vector radialOrientation, Angle firstAngle, Angle lastAngle)
        {
            Centroid = centroid ?? throw new ArgumentNullException(nameof(centroid));
            Radius = radius;
            PlaneNormal = planeNormal.Normalize();
            _u = InPlane(radialOrientation, PlaneNormal);
            _v = Vector.Cross(_u, PlaneNormal);
            RadialOrientation = _u;
            SetAngles(firstAngle.Radians, lastAngle.Radians - firstAngle.Radians);
        }

        /// <summary>
        /// Creates the arc that runs from the angle of <paramref name="firstPoint"/> to the angle of
        /// <paramref name="secondPoint"/>, in the growing direction of the angles (a full circle when both are the same).
        /// </summary>
        /// <param name="centroid">The centre of the circle.</param>
        /// <param name="radius">The radius.</param>
        /// <param name="planeNormal">The normal of the circle's plane.</param>
        /// <param name="radialOrientation">The direction of angle 0, in the plane.</param>
        /// <param name="firstPoint">A point in the direction where the arc starts.</param>
        /// <param name="secondPoint">A point in the direction where the arc ends.</param>
        public ArcSegment(Point centroid, double radius, Vector planeNormal, Vector radialOrientation, Point firstPoint, Point secondPoint)
            : this(centroid, radius, planeNormal, radialOrientation, Angle.FromRadians(0), Angle.FromRadians(0))
        {
            double first = AngleOf(firstPoint);
            SetAngles(first, AngleOf(secondPoint) - first);
        }

        /// <summary>The centre of the circle.</summary>
        public Point Centroid { get; }

        /// <summary>The radius of the circle.</summary>
        public double Radius { get; }

        /// <summary>The normal of the circle's plane (unit length).</summary>
        public Vector PlaneNormal { get; }

        /// <summary>The direction of angle 0 (unit length, in the plane).</summary>
        public Vector RadialOrientation { get; }

        /// <summary>The angle where the arc starts.</summary>
        public Angle FirstAngle { get; private set; }

        /// <summary>The angle where the arc ends.</summary>
        public Angle LastAngle { get; private set; }

        /// <inheritdoc/>
        public Point FirstPoint => PointAt(FirstAngle.Radians);

        /// <inheritdoc/>
        public Point SecondPoint => PointAt(LastAngle.Radians);

        /// <inheritdoc/>
        public Point MiddlePoint => PointAt((FirstAngle.Radians + LastAngle.Radians) / 2);

        /// <inheritdoc/>
        /// <remarks>
        /// The centre, the plane and the angles move with the matrix; the radius scales as the direction of angle 0
        /// does (exact for rotations, translations, mirrors and uniform scales).
        /// </remarks>
        public ISegment Transform(TransformationMatrix matrix)
        {
            Vector u = matrix.Apply(_u);
            Vector normal = matrix.Apply(PlaneNormal);
            if (matrix.LinearDeterminant < 0)
            {
                // A mirror turns the plane over: the angles keep their points with the opposite normal.
                normal = normal.Scale(-1);
            }

            return new ArcSegment(Centroid.Transform(matrix), Radius * u.Length, normal, u, FirstAngle, LastAngle);
        }

        /// <inheritdoc/>
        public ISegment Inverse()
        {
            // With the normal turned over, the angle of each point changes sign.
            return new ArcSegment(Centroid, Radius, PlaneNormal.Scale(-1), _u, Angle.FromRadians(-LastAngle.Radians), Angle.FromRadians(-FirstAngle.Radians));
        }

        /// <summary>
        /// Keeps the arc from <paramref name="first"/> over <paramref name="sweep"/> (taken in (0, 360] degrees, a
        /// null sweep being a full circle) with the first angle in [0, 360) degrees, or below 0 when the arc would
        /// otherwise reach 360 degrees without being a full circle.
        /// </summary>
        private void SetAngles(double first, double sweep)
        {
            const double tolerance = 1e-12;
            sweep = Normalize(sweep);
            if (sweep < tolerance || sweep > FullTurn - tolerance)
            {
                sweep = FullTurn;
            }

            first = Normalize(first);
            if (sweep < FullTurn && first + sweep > FullTurn - tolerance)
            {
                first -= FullTurn;
            }

            FirstAngle = Angle.FromRadians(first);
            LastAngle = Angle.FromRadians(first + sweep);
        }

        private Point PointAt(double angle)
        {
            return Centroid.Plus(_u.Scale(Radius * Math.Cos(angle)) + _v.Scale(Radius * Math.Sin(angle)));
        }

        private double AngleOf(Point point)
        {
            Vector radial = point.Minus(Centroid);
            return Math.Atan2(Vector.Dot(radial, _v), Vector.Dot(radial, _u));
        }

        private static double Normalize(double angle)
        {
            double normalized = angle % FullTurn;
            return normalized < 0 ? normalized + FullTurn : normalized;
        }

        private static Vector InPlane(Vector direction, Vector normal)
        {
            // The part of the direction that lies in the plane.
            return (direction + normal.Scale(-Vector.Dot(direction, normal))).Normalize();
        }
    }
}
