// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
using System.Collections.Generic;

namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// A spline, read as its control points.
    /// </summary>
    public class DxfSpline : DxfEntity
    {
        /// <inheritdoc/>
        public override DxfEntityType EntityType => DxfEntityType.Spline;

        /// <summary>The control points, in order.</summary>
        public IList<DxfControlPoint> ControlPoints { get; } = new List<DxfControlPoint>();

        /// <summary>Whether the spline is closed (flag 1 of group code 70).</summary>
        public bool IsClosed { get; set; }
    }
}
