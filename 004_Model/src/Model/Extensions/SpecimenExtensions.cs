/*
 * Picks the specimen dimension that serves as depth: the diameter for a bar, the pipe thickness
 * for a tube and the plate thickness for a plate.
 */
using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Specimen;

namespace Minoza.Model.Extensions
{
    internal static class SpecimenExtensions
    {
        public static INumericProperty<double> GetDepthProperty(this ISpecimen specimen)
        {
            // A null specimen and a null part type both throw ArgumentNullException, and part
            // types other than the three handled throw NotSupportedException.
            if (specimen?.PartType == null)
            {
                throw new ArgumentNullException(nameof(specimen));
            }

            switch (specimen.PartType.Value)
            {
                case PartType.Bar:
                    return specimen.Bar.Diameter;
                case PartType.Tube:
                    return specimen.Pipe.Thickness;
                case PartType.Plate:
                    return specimen.Plate.Thickness;
                default:
                    throw new NotSupportedException($"Invalid or unsupported part type '{specimen.PartType.Value}'.");
            }
        }
    }
}
