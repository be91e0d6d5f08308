// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// A plane outline made of segments. Immutable.
    /// </summary>
    public class Contour : IContour
    {
        private const double Tolerance = 1e-9;

        /// <summary>Creates the outline made of <paramref name="segments"/>.</summary>
        public Contour(IEnumerable<ISegment> segments)
        {
            Segments = (segments ?? throw new ArgumentNullException(nameof(segments))).ToList();
        }

        /// <inheritdoc/>
        public IReadOnlyList<ISegment> Segments { get; }

        /// <inheritdoc/>
        public IReadOnlyList<LineSegment> LineSegments => Segments.OfType<LineSegment>().ToList();

        /// <inheritdoc/>
        public IContour Transform(TransformationMatrix matrix)
        {
            return new Contour(Segments.Select(segment => segment.Transform(matrix)));
        }

        /// <inheritdoc/>
        /// <remarks>
        /// Segments that do not join the chain follow it as they were. The direction is seen from the positive side of
        /// the coordinate axis most normal to the outline's plane.
        /// </remarks>
        public IContour Sort(Point startPoint, WindingDirection direction)
        {
            var remaining = new List<ISegment>(Segments);
            var chain = new List<ISegment>();
            Point end = startPoint;
            while (remaining.Count > 0)
            {
                ISegment next = TakeSegmentAt(remaining, end);
                if (next == null)
                {
                    break;
                }

                chain.Add(next);
                end = next.SecondPoint;
            }

            if (chain.Count > 1 && GetWinding(chain) != direction)
            {
                // The same chain run backwards: from the start point along the last segment.
                chain = chain.Select(segment => segment.Inverse()).Reverse().ToList();
                if (!chain[0].FirstPoint.IsCloseTo(startPoint, Tolerance))
                {
                    // An open chain: run backwards, it ends at the start point; keep it whole.
                    chain = chain.Select(segment => segment.Inverse()).Reverse().ToList();
                }
            }

            return new Contour(chain.Concat(remaining));
        }

        private static ISegment TakeSegmentAt(List<ISegment> segments, Point point)
        {
            for (int i = 0; i < segments.Count; i++)
            {
                ISegment segment = segments[i];
                if (segment.FirstPoint.IsCloseTo(point, Tolerance))
                {
                    segments.RemoveAt(i);
                    return segment;
                }

                if (segment.SecondPoint.IsCloseTo(point, Tolerance))
                {
                    segments.RemoveAt(i);
                    return segment.Inverse();
                }
            }

            return null;
        }

        private static WindingDirection GetWinding(IEnumerable<ISegment> chain)
        {
            // Newell's normal of the polygon through the segments' first and middle points.
            List<Point> points = chain.SelectMany(segment => segment is ArcSegment ? new[] { segment.FirstPoint, segment.MiddlePoint } : new[] { segment.FirstPoint }).ToList();
            double nx = 0;
            double ny = 0;
            double nz = 0;
            for (int i = 0; i < points.Count; i++)
            {
                Point current = points[i];
                Point next = points[(i + 1) % points.Count];
                nx += (current.Y - next.Y) * (current.Z + next.Z);
                ny += (current.Z - next.Z) * (current.X + next.X);
                nz += (current.X - next.X) * (current.Y + next.Y);
            }

            double dominant = Math.Abs(nx) >= Math.Abs(ny) && Math.Abs(nx) >= Math.Abs(nz) ? nx : Math.Abs(ny) >= Math.Abs(nz) ? ny : nz;
            return dominant >= 0 ? WindingDirection.CounterClockwise : WindingDirection.Clockwise;
        }
    }
}
