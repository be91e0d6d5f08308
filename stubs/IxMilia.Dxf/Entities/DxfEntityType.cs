// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// The kinds of entities that are read.
    /// </summary>
    public enum DxfEntityType
    {
        /// <summary>A straight line (LINE).</summary>
        Line,

        /// <summary>A circle (CIRCLE).</summary>
        Circle,

        /// <summary>An arc of circle (ARC).</summary>
        Arc,

        /// <summary>An ellipse or elliptical arc (ELLIPSE).</summary>
        Ellipse,

        /// <summary>A polyline with VERTEX entities (POLYLINE).</summary>
        Polyline,

        /// <summary>A lightweight polyline (LWPOLYLINE).</summary>
        LwPolyline,

        /// <summary>A spline, read as its control points (SPLINE).</summary>
        Spline,
    }
}
