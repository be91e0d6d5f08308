// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
using System.Collections.Generic;

namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// A polyline made of vertices (POLYLINE followed by VERTEX entities up to SEQEND).
    /// </summary>
    public class DxfPolyline : DxfEntity
    {
        /// <inheritdoc/>
        public override DxfEntityType EntityType => DxfEntityType.Polyline;

        /// <summary>The vertices, in order.</summary>
        public IList<DxfVertex> Vertices { get; } = new List<DxfVertex>();

        /// <summary>Whether the last vertex joins the first (flag 1 of group code 70).</summary>
        public bool IsClosed { get; set; }
    }
}
