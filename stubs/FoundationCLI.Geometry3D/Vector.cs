// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
using System;

namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// A 3D vector (x: scan, y: index, z: depth in the model's use). Immutable.
    /// </summary>
    public class Vector
    {
        /// <summary>Creates the null vector.</summary>
        public Vector()
            : this(0, 0, 0)
        {
        }

        /// <summary>Creates the vector (<paramref name="x"/>, <paramref name="y"/>, <paramref name="z"/>).</summary>
        public Vector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>The x component.</summary>
        public double X { get; }

        /// <summary>The y component.</summary>
        public double Y { get; }

        /// <summary>The z component.</summary>
        public double Z { get; }

        /// <summary>The length of the vector.</summary>
        internal double Length => Math.Sqrt(Dot(this, this));

        /// <summary>The sum of two vectors.</summary>
        public static Vector operator +(Vector left, Vector right)
        {
            return new Vector(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        /// <summary>The vector scaled by <paramref name="factor"/>.</summary>
        internal Vector Scale(double factor)
        {
            return new Vector(X * factor, Y * factor, Z * factor);
        }

        /// <summary>The vector of length 1 in the same direction.</summary>
        /// <exception cref="InvalidOperationException">The vector is null.</exception>
        internal Vector Normalize()
        {
            double length = Length;
            if (length == 0)
            {
                throw new InvalidOperationException("A null vector has no direction.");
            }

            return Scale(1 / length);
        }

        /// <summary>The dot product of two vectors.</summary>
        internal static double Dot(Vector left, Vector right)
        {
            return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
        }

        /// <summary>The cross product of two vectors.</summary>
        internal static Vector Cross(Vector left, Vector right)
        {
            return new Vector(left.Y * right.Z - left.Z * right.Y, left.Z * right.X - left.X * right.Z, left.X * right.Y - left.Y * right.X);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return FormattableString.Invariant($"({X}, {Y}, {Z})");
        }
    }
}
