// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// A segment of a path, from <see cref="FirstPoint"/> to <see cref="SecondPoint"/>: a <see cref="LineSegment"/> or
    /// an <see cref="ArcSegment"/>.
    /// </summary>
    public interface ISegment
    {
        /// <summary>Where the segment starts.</summary>
        Point FirstPoint { get; }

        /// <summary>Where the segment ends.</summary>
        Point SecondPoint { get; }

        /// <summary>The point halfway along the segment.</summary>
        Point MiddlePoint { get; }

        /// <summary>Gets the segment moved by <paramref name="matrix"/>.</summary>
        ISegment Transform(TransformationMatrix matrix);

        /// <summary>Gets the same segment run the other way.</summary>
        ISegment Inverse();
    }
}
