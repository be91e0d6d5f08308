// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.RayTracing
{
    /// <summary>
    /// The spread of a beam along one leg (metres): its centre and edge rays and the area between the edges.
    /// </summary>
    public interface ILegSpread
    {
        /// <summary>
        /// The centre ray of the leg.
        /// </summary>
        LineSegment CenterSpread { get; }

        /// <summary>
        /// The edge ray on the lower angle side.
        /// </summary>
        LineSegment NegativeSpread { get; }

        /// <summary>
        /// The edge ray on the higher angle side.
        /// </summary>
        LineSegment PositiveSpread { get; }

        /// <summary>
        /// The area between the edge rays.
        /// </summary>
        IContour Contour { get; }
    }
}
