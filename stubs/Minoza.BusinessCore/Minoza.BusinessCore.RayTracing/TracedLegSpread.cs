// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.RayTracing
{
    /// <summary>
    /// The spread of a beam along one leg, from its centre and edge rays.
    /// </summary>
    public sealed class TracedLegSpread : ILegSpread
    {
        /// <summary>
        /// Creates the spread of a leg; its contour joins the edge rays.
        /// </summary>
        public TracedLegSpread(LineSegment centerSpread, LineSegment negativeSpread, LineSegment positiveSpread)
        {
            CenterSpread = centerSpread;
            NegativeSpread = negativeSpread;
            PositiveSpread = positiveSpread;
            Contour = new Contour(new List<ISegment>
            {
                negativeSpread,
                new LineSegment(negativeSpread.SecondPoint, positiveSpread.SecondPoint),
                new LineSegment(positiveSpread.SecondPoint, positiveSpread.FirstPoint),
                new LineSegment(positiveSpread.FirstPoint, negativeSpread.FirstPoint)
            });
        }

        /// <summary>
        /// The centre ray of the leg.
        /// </summary>
        public LineSegment CenterSpread { get; }

        /// <summary>
        /// The edge ray on the lower angle side.
        /// </summary>
        public LineSegment NegativeSpread { get; }

        /// <summary>
        /// The edge ray on the higher angle side.
        /// </summary>
        public LineSegment PositiveSpread { get; }

        /// <summary>
        /// The area between the edge rays.
        /// </summary>
        public IContour Contour { get; }
    }
}
