/*
 * Returns the value of the first wave-type velocity entry, or null for a null velocity; an empty
 * collection makes First throw.
 */
using System.Linq;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Tool
{
    public static class VelocityAccess
    {
        public static IWaveTypeVelocity GetCurrentWaveTypeVelocity(this IVelocity velocity)
        {
            if (velocity == null)
                return null;

            return velocity.WaveTypeVelocities.First().Value;
        }
    }
}
