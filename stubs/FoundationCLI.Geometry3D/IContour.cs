// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
using System.Collections.Generic;

namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// A plane outline made of segments.
    /// </summary>
    public interface IContour
    {
        /// <summary>The segments of the outline, in order.</summary>
        IReadOnlyList<ISegment> Segments { get; }

        /// <summary>The straight segments of the outline, in order.</summary>
        IReadOnlyList<LineSegment> LineSegments { get; }

        /// <summary>Gets the outline moved by <paramref name="matrix"/>.</summary>
        IContour Transform(TransformationMatrix matrix);

        /// <summary>
        /// Gets the outline with its segments chained from the one that touches <paramref name="startPoint"/>, each
        /// starting where the previous one ends, turning in <paramref name="direction"/>.
        /// </summary>
        IContour Sort(Point startPoint, WindingDirection direction);
    }
}
