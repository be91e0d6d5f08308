// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf
{
    /// <summary>
    /// A control point of a spline.
    /// </summary>
    public class DxfControlPoint
    {
        /// <summary>Creates the control point at <paramref name="point"/>.</summary>
        public DxfControlPoint(DxfPoint point)
        {
            Point = point;
        }

        /// <summary>Where the control point is.</summary>
        public DxfPoint Point { get; }
    }
}
