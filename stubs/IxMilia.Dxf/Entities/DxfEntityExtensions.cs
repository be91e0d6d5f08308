// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
using System;

namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// Computations on entities.
    /// </summary>
    public static class DxfEntityExtensions
    {
        /// <summary>
        /// Gets the point of <paramref name="ellipse"/> at the parameter <paramref name="angle"/> (radians):
        /// centre + major axis · cos(angle) + minor axis · sin(angle), the minor axis turned 90 degrees
        /// counter-clockwise from the major one.
        /// </summary>
        public static DxfPoint GetPointFromAngle(this DxfEllipse ellipse, double angle)
        {
            DxfVector major = ellipse.MajorAxis;
            double minorX = -major.Y * ellipse.MinorAxisRatio;
            double minorY = major.X * ellipse.MinorAxisRatio;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return new DxfPoint(
                ellipse.Center.X + major.X * cos + minorX * sin,
                ellipse.Center.Y + major.Y * cos + minorY * sin,
                ellipse.Center.Z + major.Z * cos);
        }
    }
}
