// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf
{
    /// <summary>
    /// The drawing units of a file (the header variable $INSUNITS).
    /// </summary>
    public enum DxfUnits
    {
        /// <summary>No unit given.</summary>
        Unitless = 0,

        /// <summary>Inches.</summary>
        Inches = 1,

        /// <summary>Feet.</summary>
        Feet = 2,

        /// <summary>Miles.</summary>
        Miles = 3,

        /// <summary>Millimetres.</summary>
        Millimeters = 4,

        /// <summary>Centimetres.</summary>
        Centimeters = 5,

        /// <summary>Metres.</summary>
        Meters = 6,
    }
}
