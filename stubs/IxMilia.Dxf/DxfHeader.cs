// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf
{
    /// <summary>
    /// The header variables of a drawing that are read.
    /// </summary>
    public class DxfHeader
    {
        /// <summary>The drawing units ($INSUNITS; <see cref="DxfUnits.Unitless"/> when the file gives none).</summary>
        public DxfUnits DefaultDrawingUnits { get; set; }
    }
}
