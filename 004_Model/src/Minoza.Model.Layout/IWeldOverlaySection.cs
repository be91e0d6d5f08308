using System.Collections.Generic;
using FoundationCLI.Geometry3D;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// A section of a weld drawn over a scan: the segments of its left and right bevels.
    /// </summary>
    public interface IWeldOverlaySection
    {
        /// <summary>
        /// Gets the segments of the left side.
        /// </summary>
        IReadOnlyList<ISegment> LeftSegments { get; }

        /// <summary>
        /// Gets the segments of the right side.
        /// </summary>
        IReadOnlyList<ISegment> RightSegments { get; }
    }
}
