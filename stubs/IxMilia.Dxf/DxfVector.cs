// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
using System;

namespace IxMilia.Dxf
{
    /// <summary>
    /// A vector of a drawing.
    /// </summary>
    public struct DxfVector
    {
        /// <summary>Creates the vector (<paramref name="x"/>, <paramref name="y"/>, <paramref name="z"/>).</summary>
        public DxfVector(double x, double y, double z)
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
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    }
}
