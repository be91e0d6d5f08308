// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The straight beams of the contexts of a group: each leaves the surface at its index offset with its refracted
    /// angle and runs over the A-scan window (half path, metres); a gate cuts the part between its start and end.
    /// </summary>
    internal sealed class BeamGeometry
    {
        private readonly Func<IReadOnlyList<IContext>> _contexts;
        private readonly Func<uint, IGate> _gates;

        /// <summary>
        /// Creates the geometry of the contexts of a group and of its gates.
        /// </summary>
        internal BeamGeometry(Func<IReadOnlyList<IContext>> contexts, Func<uint, IGate> gates)
        {
            _contexts = contexts;
            _gates = gates;
        }

        /// <summary>Gets the contexts.</summary>
        internal IReadOnlyList<IContext> Contexts => _contexts();

        /// <summary>
        /// Gets where the beam of a context (or its part in a gate) starts and ends along the surface and in depth.
        /// </summary>
        internal void GetBeam(int contextId, int? gateId, out double surfaceStart, out double depthStart, out double surfaceEnd, out double depthEnd)
        {
            IContext context = _contexts()[Math.Max(0, Math.Min(contextId, _contexts().Count - 1))];
            double start = context.AscanWindow.StartInDepth.Value * 1e-3;
            double end = start + context.AscanWindow.RangeInDepth.Value * 1e-3;
            if (gateId.HasValue)
            {
                IGate gate = _gates((uint)gateId.Value);
                start = gate.Start.Value;
                end = gate.Start.Value + gate.Width.Value;
            }

            double angle = context.BeamPositioning.RefractedAngle.Value * Math.PI / 180.0;
            double offset = context.BeamPositioning.IndexOffsetRelativeToUniverse.Value;
            surfaceStart = offset + start * Math.Sin(angle);
            depthStart = start * Math.Cos(angle);
            surfaceEnd = offset + end * Math.Sin(angle);
            depthEnd = end * Math.Cos(angle);
        }

        /// <summary>
        /// Gets the context whose beam passes the closest to a point (surface and depth, metres).
        /// </summary>
        internal int GetClosestContext(double surface, double depth)
        {
            int closest = 0;
            double best = double.MaxValue;
            for (int i = 0; i < _contexts().Count; i++)
            {
                GetBeam(i, null, out double x0, out double y0, out double x1, out double y1);
                double distance = DistanceToSegment(surface, depth, x0, y0, x1, y1);
                if (distance < best)
                {
                    best = distance;
                    closest = i;
                }
            }

            return closest;
        }

        /// <summary>
        /// Gets the extent of the beams along the surface and in depth.
        /// </summary>
        internal void GetExtent(out double surfaceStart, out double surfaceEnd, out double depthStart, out double depthEnd)
        {
            surfaceStart = double.MaxValue;
            surfaceEnd = double.MinValue;
            depthStart = double.MaxValue;
            depthEnd = double.MinValue;
            for (int i = 0; i < _contexts().Count; i++)
            {
                GetBeam(i, null, out double x0, out double y0, out double x1, out double y1);
                surfaceStart = Math.Min(surfaceStart, Math.Min(x0, x1));
                surfaceEnd = Math.Max(surfaceEnd, Math.Max(x0, x1));
                depthStart = Math.Min(depthStart, Math.Min(y0, y1));
                depthEnd = Math.Max(depthEnd, Math.Max(y0, y1));
            }

            if (surfaceStart > surfaceEnd)
            {
                surfaceStart = surfaceEnd = depthStart = depthEnd = 0.0;
            }
        }

        private static double DistanceToSegment(double x, double y, double x0, double y0, double x1, double y1)
        {
            double dx = x1 - x0;
            double dy = y1 - y0;
            double length = dx * dx + dy * dy;
            double t = length <= 0.0 ? 0.0 : Math.Max(0.0, Math.Min(1.0, ((x - x0) * dx + (y - y0) * dy) / length));
            double px = x0 + t * dx - x;
            double py = y0 + t * dy - y;
            return Math.Sqrt(px * px + py * py);
        }
    }
}
