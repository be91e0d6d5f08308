// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// A vertex of a <see cref="DxfLwPolyline"/>.
    /// </summary>
    public class DxfLwPolylineVertex
    {
        /// <summary>The x coordinate.</summary>
        public double X { get; set; }

        /// <summary>The y coordinate.</summary>
        public double Y { get; set; }
    }
}
