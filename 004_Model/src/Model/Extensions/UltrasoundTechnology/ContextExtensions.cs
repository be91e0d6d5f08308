/*
 * Gives a context's refracted angle as seen from the probe, signed by the beam skew and rounded
 * with a 0.05 resolution.
 */
using System;
using BaseUtil.Net.Math;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Extensions
{
    internal static class ContextExtensions
    {
        private const double ResolutionMXU40 = 0.05;

        public static double GetRefractedAngleRelativeToProbe(this IContext context)
        {
            // A skew approximately equal to 180 flips the sign, so a refracted angle of 45 becomes
            // -45 before rounding.
            int positiveRefractorCoefficient =
                Comparison.AreApproximatelyEqual(context.BeamPositioning.SkewRelativeToProbe.Value, 180) ? -1 : 1;

            var roughRefractedAngleRelativeToProbe = context.BeamPositioning.RefractedAngle.Value * positiveRefractorCoefficient;
            var result = Rounding.RoundToResolutionLikeMXU42(roughRefractedAngleRelativeToProbe, ResolutionMXU40);
            return result;
        }
    }
}
