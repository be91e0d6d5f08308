using System.Collections.Generic;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// Relates the <see cref="WedgeConfigurationType"/> values to the probe configurations.
    /// </summary>
    public static class WedgeConfigurationTypeExtensions
    {
        /// <summary>
        /// Gets the probe configurations a wedge of the given kind can be used with.
        /// </summary>
        /// <param name="wedgeConfigurationType">The kind of wedge.</param>
        /// <returns>The compatible probe configurations.</returns>
        public static IEnumerable<ProbeConfigurationType> GetCompatibleProbeConfigurationTypes(this WedgeConfigurationType wedgeConfigurationType)
        {
            switch (wedgeConfigurationType)
            {
                case WedgeConfigurationType.ContactSegmented:
                    return new[] { ProbeConfigurationType.PulseEchoSingleElement, ProbeConfigurationType.TransmitSeparateSingleElement };
                case WedgeConfigurationType.PhasedArray:
                    return new[] { ProbeConfigurationType.PitchCatch, ProbeConfigurationType.TransmitSeparateLinear, ProbeConfigurationType.DualLinear, ProbeConfigurationType.TransmitSeparateSegmented };
                default:
                    return new[] { ProbeConfigurationType.PAUWav };
            }
        }
    }
}
