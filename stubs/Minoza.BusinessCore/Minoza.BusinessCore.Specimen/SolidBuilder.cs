// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Builds solids by extruding a cross-section (index, depth) along the scan axis.
    /// </summary>
    internal static class SolidBuilder
    {
        internal static IContour CreateContour(IReadOnlyList<Point> points)
        {
            var segments = new List<ISegment>();
            for (var index = 0; index < points.Count; index++)
            {
                segments.Add(new LineSegment(points[index], points[(index + 1) % points.Count]));
            }

            return new Contour(segments);
        }

        internal static ISolid Extrude(IReadOnlyList<Tuple<double, double>> section, double length)
        {
            var front = section.Select(p => new Point(0.0, p.Item1, p.Item2)).ToList();
            var back = section.Select(p => new Point(length, p.Item1, p.Item2)).ToList();
            var faces = new List<IContour> { CreateContour(front), CreateContour(back) };
            for (var index = 0; index < section.Count; index++)
            {
                var next = (index + 1) % section.Count;
                faces.Add(CreateContour(new[] { front[index], front[next], back[next], back[index] }));
            }

            return new Solid(faces);
        }

        internal static IReadOnlyList<Tuple<double, double>> Rectangle(double width, double thickness)
        {
            return new[]
            {
                Tuple.Create(-width / 2.0, -thickness / 2.0),
                Tuple.Create(width / 2.0, -thickness / 2.0),
                Tuple.Create(width / 2.0, thickness / 2.0),
                Tuple.Create(-width / 2.0, thickness / 2.0),
            };
        }

        internal static IReadOnlyList<Tuple<double, double>> RingSector(double outerRadius, double innerRadius, double openingInDegrees, int steps = 36)
        {
            var halfOpening = Math.Min(openingInDegrees, 360.0) * Math.PI / 360.0;
            var outer = new List<Tuple<double, double>>();
            var inner = new List<Tuple<double, double>>();
            for (var step = 0; step <= steps; step++)
            {
                var angle = -halfOpening + (2.0 * halfOpening * step / steps);
                outer.Add(Tuple.Create(outerRadius * Math.Sin(angle), -outerRadius * Math.Cos(angle)));
                inner.Add(Tuple.Create(innerRadius * Math.Sin(angle), -innerRadius * Math.Cos(angle)));
            }

            inner.Reverse();
            return outer.Concat(innerRadius > 0.0 ? inner : new List<Tuple<double, double>> { Tuple.Create(0.0, 0.0) }).ToList();
        }
    }
}
