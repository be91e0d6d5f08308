// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf
{
    /// <summary>
    /// The box, parallel to the axes, that holds the entities of a drawing.
    /// </summary>
    public struct DxfBoundingBox
    {
        /// <summary>Creates the box between <paramref name="minimumPoint"/> and <paramref name="maximumPoint"/>.</summary>
        public DxfBoundingBox(DxfPoint minimumPoint, DxfPoint maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        /// <summary>The corner with the smallest coordinates.</summary>
        public DxfPoint MinimumPoint { get; }

        /// <summary>The corner with the largest coordinates.</summary>
        public DxfPoint MaximumPoint { get; }

        /// <summary>The extent of the box along each axis.</summary>
        public DxfVector Size => new DxfVector(MaximumPoint.X - MinimumPoint.X, MaximumPoint.Y - MinimumPoint.Y, MaximumPoint.Z - MinimumPoint.Z);
    }
}
