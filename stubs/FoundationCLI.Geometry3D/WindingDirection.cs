// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// The turning direction of a closed contour, seen from the positive side of the coordinate axis most normal to
    /// its plane.
    /// </summary>
    public enum WindingDirection
    {
        /// <summary>Turning clockwise.</summary>
        Clockwise,

        /// <summary>Turning counter-clockwise.</summary>
        CounterClockwise,
    }
}
