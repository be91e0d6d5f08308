// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
using System;

namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// An affine transformation of 3D space: a 4 x 4 matrix applied to column vectors, so that in <c>a * b</c> the
    /// transformation <c>b</c> applies first. Immutable.
    /// </summary>
    public class TransformationMatrix
    {
        // Row-major 4 x 4; the last row stays (0, 0, 0, 1).
        private readonly double[] _m;

        /// <summary>Creates the identity transformation.</summary>
        public TransformationMatrix()
            : this(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 })
        {
        }

        private TransformationMatrix(double[] m)
        {
            _m = m;
        }

        /// <summary>Gets a scaling by the components of <paramref name="scale"/> along x, y and z.</summary>
        public static TransformationMatrix CreateScale(Vector scale)
        {
            return new TransformationMatrix(new double[] { scale.X, 0, 0, 0, 0, scale.Y, 0, 0, 0, 0, scale.Z, 0, 0, 0, 0, 1 });
        }

        /// <summary>Gets a translation by <paramref name="translation"/>.</summary>
        public static TransformationMatrix CreateTranslation(Vector translation)
        {
            return new TransformationMatrix(new double[] { 1, 0, 0, translation.X, 0, 1, 0, translation.Y, 0, 0, 1, translation.Z, 0, 0, 0, 1 });
        }

        /// <summary>
        /// Gets a rotation by <paramref name="angle"/> around the axis through the origin along <paramref name="axis"/>
        /// (right-hand rule: a positive angle turns counter-clockwise seen from the axis' tip).
        /// </summary>
        /// <exception cref="InvalidOperationException"><paramref name="axis"/> is the null vector.</exception>
        public static TransformationMatrix CreateRotationAroundArbitraryAxis(Angle angle, Vector axis)
        {
            Vector u = axis.Normalize();
            double c = Math.Cos(angle.Radians);
            double s = Math.Sin(angle.Radians);
            double t = 1 - c;
            return new TransformationMatrix(new double[]
            {
                t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c, 0,
                0, 0, 0, 1,
            });
        }

        /// <summary>Gets the transformation that applies <paramref name="right"/>, then <paramref name="left"/>.</summary>
        public static TransformationMatrix operator *(TransformationMatrix left, TransformationMatrix right)
        {
            var m = new double[16];
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += left._m[row * 4 + k] * right._m[k * 4 + column];
                    }

                    m[row * 4 + column] = sum;
                }
            }

            return new TransformationMatrix(m);
        }

        /// <summary>The determinant of the linear part: negative when the transformation mirrors.</summary>
        internal double LinearDeterminant =>
            _m[0] * (_m[5] * _m[10] - _m[6] * _m[9]) - _m[1] * (_m[4] * _m[10] - _m[6] * _m[8]) + _m[2] * (_m[4] * _m[9] - _m[5] * _m[8]);

        /// <summary>Moves a point.</summary>
        internal Point Apply(Point point)
        {
            return new Point(
                _m[0] * point.X + _m[1] * point.Y + _m[2] * point.Z + _m[3],
                _m[4] * point.X + _m[5] * point.Y + _m[6] * point.Z + _m[7],
                _m[8] * point.X + _m[9] * point.Y + _m[10] * point.Z + _m[11]);
        }

        /// <summary>Transforms a direction (the linear part only: translations leave it).</summary>
        internal Vector Apply(Vector vector)
        {
            return new Vector(
                _m[0] * vector.X + _m[1] * vector.Y + _m[2] * vector.Z,
                _m[4] * vector.X + _m[5] * vector.Y + _m[6] * vector.Z,
                _m[8] * vector.X + _m[9] * vector.Y + _m[10] * vector.Z);
        }
    }
}
