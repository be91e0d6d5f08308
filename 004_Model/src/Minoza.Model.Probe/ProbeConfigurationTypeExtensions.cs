namespace Minoza.Model.Probe
{
    /// <summary>
    /// Classifies the <see cref="ProbeConfigurationType"/> values.
    /// </summary>
    public static class ProbeConfigurationTypeExtensions
    {
        /// <summary>
        /// Gets whether the configuration is a conventional (single element) one.
        /// </summary>
        /// <param name="probeConfigurationType">The configuration.</param>
        /// <returns>True for the conventional configurations.</returns>
        public static bool IsConventional(this ProbeConfigurationType probeConfigurationType)
        {
            return probeConfigurationType == ProbeConfigurationType.PulseEchoSingleElement
                || probeConfigurationType == ProbeConfigurationType.TransmitSeparateSingleElement;
        }

        /// <summary>
        /// Gets whether the configuration is a phased array one.
        /// </summary>
        /// <param name="probeConfigurationType">The configuration.</param>
        /// <returns>True for the phased array configurations.</returns>
        public static bool IsPhasedArray(this ProbeConfigurationType probeConfigurationType)
        {
            return !probeConfigurationType.IsConventional();
        }

        /// <summary>
        /// Gets whether the configuration is a phased array one on a dual wedge.
        /// </summary>
        /// <param name="probeConfigurationType">The configuration.</param>
        /// <returns>True for the dual phased array configurations.</returns>
        public static bool IsDualPhasedArray(this ProbeConfigurationType probeConfigurationType)
        {
            return probeConfigurationType == ProbeConfigurationType.TransmitSeparateLinear
                || probeConfigurationType == ProbeConfigurationType.DualLinear
                || probeConfigurationType == ProbeConfigurationType.TransmitSeparateSegmented;
        }

        /// <summary>
        /// Gets whether the configuration transmits and receives with separate elements.
        /// </summary>
        /// <param name="probeConfigurationType">The configuration.</param>
        /// <returns>True for the dual configurations, conventional or phased array.</returns>
        public static bool IsDual(this ProbeConfigurationType probeConfigurationType)
        {
            return probeConfigurationType.IsDualPhasedArray()
                || probeConfigurationType == ProbeConfigurationType.TransmitSeparateSingleElement;
        }

        /// <summary>
        /// Gets whether a probe of this configuration can be used with a wedge of the given kind.
        /// </summary>
        /// <param name="probeConfigurationType">The configuration.</param>
        /// <param name="wedgeConfigurationType">The kind of wedge.</param>
        /// <returns>True when they are compatible.</returns>
        public static bool IsCompatibleWith(this ProbeConfigurationType probeConfigurationType, WedgeConfigurationType wedgeConfigurationType)
        {
            foreach (ProbeConfigurationType compatible in wedgeConfigurationType.GetCompatibleProbeConfigurationTypes())
            {
                if (compatible == probeConfigurationType)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
