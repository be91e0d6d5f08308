// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// A vertex of a <see cref="DxfPolyline"/>.
    /// </summary>
    public class DxfVertex
    {
        /// <summary>Creates the vertex at <paramref name="location"/>.</summary>
        public DxfVertex(DxfPoint location)
        {
            Location = location;
        }

        /// <summary>Where the vertex is.</summary>
        public DxfPoint Location { get; }
    }
}
