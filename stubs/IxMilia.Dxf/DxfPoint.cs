// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf
{
    /// <summary>
    /// A point of a drawing.
    /// </summary>
    public struct DxfPoint
    {
        /// <summary>Creates the point (<paramref name="x"/>, <paramref name="y"/>, <paramref name="z"/>).</summary>
        public DxfPoint(double x, double y, double z)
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
    }
}
