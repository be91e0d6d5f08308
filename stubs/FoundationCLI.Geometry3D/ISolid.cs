// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// A solid body (a part, a weld, a wedge).
    /// </summary>
    public interface ISolid
    {
        /// <summary>Gets the solid moved by <paramref name="matrix"/>.</summary>
        ISolid Transform(TransformationMatrix matrix);
    }
}
