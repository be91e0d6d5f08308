// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
using System;

namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// A plane angle, kept in radians.
    /// </summary>
    public struct Angle
    {
        private Angle(double radians)
        {
            Radians = radians;
        }

        /// <summary>The angle in degrees.</summary>
        public double Degrees => Radians * 180.0 / Math.PI;

        /// <summary>The angle in radians.</summary>
        internal double Radians { get; }

        /// <summary>Gets the angle of <paramref name="degrees"/> degrees.</summary>
        public static Angle FromDegrees(double degrees)
        {
            return new Angle(degrees * Math.PI / 180.0);
        }

        /// <summary>Gets the angle of <paramref name="radians"/> radians.</summary>
        internal static Angle FromRadians(double radians)
        {
            return new Angle(radians);
        }
    }
}
