// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
using System.Collections.Generic;

namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// A lightweight polyline: plane vertices in one entity.
    /// </summary>
    public class DxfLwPolyline : DxfEntity
    {
        /// <inheritdoc/>
        public override DxfEntityType EntityType => DxfEntityType.LwPolyline;

        /// <summary>The vertices, in order.</summary>
        public IList<DxfLwPolylineVertex> Vertices { get; } = new List<DxfLwPolylineVertex>();

        /// <summary>Whether the last vertex joins the first (flag 1 of group code 70).</summary>
        public bool IsClosed { get; set; }
    }
}
