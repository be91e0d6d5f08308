// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Creates the builders of phased array probes.
    /// </summary>
    public sealed class PhasedArrayEquipmentBuilderFactory : IPhasedArrayEquipmentBuilderFactory
    {
        private const double WedgeVelocity = 2330.0;
        private const double WaterVelocity = 1480.0;

        /// <summary>
        /// A builder of probes of the given configuration, starting from an "Unknown" probe on an "Unknown" wedge.
        /// </summary>
        public IPhasedArrayProbeBuilder CreateProbeBuilder(ProbeConfigurationType probeConfigurationType)
        {
            return new PhasedArrayProbeBuilder(probeConfigurationType, "Unknown", WedgeVelocity, ProbeType.Contact);
        }

        /// <summary>
        /// A builder of probes in contact with the part.
        /// </summary>
        public IPhasedArrayContactProbeBuilder CreateContactProbeBuilder()
        {
            return new PhasedArrayContactProbeBuilder(default(ProbeConfigurationType));
        }

        /// <summary>
        /// A builder of probes coupled through water, starting from a "Water" wedge.
        /// </summary>
        public IPhasedArrayProbeBuilder CreateWaterProbeBuilder()
        {
            return new PhasedArrayProbeBuilder(default(ProbeConfigurationType), "Water", WaterVelocity, ProbeType.Immersion);
        }
    }
}
