// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Converts positions between the surface and the volume of a part, in metres: identity on a plate, wrapping
    /// around the outer radius of a round part along the circumferential axis.
    /// </summary>
    public sealed class VolumetricPositionConverter : IVolumetricPositionConverter
    {
        private readonly ISpecimen _specimen;

        /// <summary>
        /// Creates the converter of <paramref name="specimen"/>.
        /// </summary>
        public VolumetricPositionConverter(ISpecimen specimen)
        {
            _specimen = specimen ?? throw new ArgumentNullException(nameof(specimen));
        }

        /// <inheritdoc/>
        public Point ConvertToVolumetricPoint(Point point)
        {
            if (!TryGetRound(out var radius, out var isAxial))
            {
                return new Point(point.X, point.Y, point.Z);
            }

            var arc = isAxial ? point.Y : point.X;
            var angle = arc / radius;
            var distance = radius - point.Z;
            var across = distance * Math.Sin(angle);
            var depth = radius - (distance * Math.Cos(angle));
            return isAxial ? new Point(point.X, across, depth) : new Point(across, point.Y, depth);
        }

        /// <inheritdoc/>
        public Point ConvertToSurfacePoint(Point volumetricPoint)
        {
            if (!TryGetRound(out var radius, out var isAxial))
            {
                return new Point(volumetricPoint.X, volumetricPoint.Y, volumetricPoint.Z);
            }

            var across = isAxial ? volumetricPoint.Y : volumetricPoint.X;
            var height = radius - volumetricPoint.Z;
            var angle = Math.Atan2(across, height);
            var arc = angle * radius;
            var depth = radius - Math.Sqrt((across * across) + (height * height));
            return isAxial ? new Point(volumetricPoint.X, arc, depth) : new Point(arc, volumetricPoint.Y, depth);
        }

        private bool TryGetRound(out double radiusInMeters, out bool isAxial)
        {
            const double MillimetersPerMeter = 1000.0;
            isAxial = _specimen.IsAxial();
            if (_specimen.PartType.Value == PartType.Pipe && _specimen.Pipe != null)
            {
                radiusInMeters = _specimen.Pipe.OuterRadius.Value / MillimetersPerMeter;
                return true;
            }

            if (_specimen.PartType.Value == PartType.Bar && _specimen.Bar != null)
            {
                radiusInMeters = _specimen.Bar.Radius.Value / MillimetersPerMeter;
                return true;
            }

            radiusInMeters = 0.0;
            return false;
        }
    }
}
