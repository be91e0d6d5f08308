// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
using System.Collections.Generic;

namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// The points where two segments meet.
    /// </summary>
    public class IntersectionResult
    {
        /// <summary>Creates the result holding <paramref name="intersectionPoints"/>.</summary>
        public IntersectionResult(IReadOnlyList<Point> intersectionPoints)
        {
            IntersectionPoints = intersectionPoints;
        }

        /// <summary>The points where the segments meet; empty when they do not.</summary>
        public IReadOnlyList<Point> IntersectionPoints { get; }
    }
}
