// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
using System;

namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// A 3D point (x: scan, y: index, z: depth in the model's use). Immutable.
    /// </summary>
    public class Point
    {
        /// <summary>Creates the point (<paramref name="x"/>, <paramref name="y"/>, <paramref name="z"/>).</summary>
        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>The x coordinate.</summary>
        public double X { get; }

        /// <summary>The y coordinate.</summary>
        public double Y { get; }

        /// <summary>The z coordinate.</summary>
        public double Z { get; }

        /// <summary>The point moved by <paramref name="matrix"/>.</summary>
        public Point Transform(TransformationMatrix matrix)
        {
            return matrix.Apply(this);
        }

        /// <summary>The vector from <paramref name="origin"/> to this point.</summary>
        internal Vector Minus(Point origin)
        {
            return new Vector(X - origin.X, Y - origin.Y, Z - origin.Z);
        }

        /// <summary>This point moved by <paramref name="offset"/>.</summary>
        internal Point Plus(Vector offset)
        {
            return new Point(X + offset.X, Y + offset.Y, Z + offset.Z);
        }

        /// <summary>Tells whether <paramref name="other"/> is within <paramref name="tolerance"/> of this point.</summary>
        internal bool IsCloseTo(Point other, double tolerance)
        {
            return other != null && Minus(other).Length <= tolerance;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return FormattableString.Invariant($"({X}, {Y}, {Z})");
        }
    }
}
