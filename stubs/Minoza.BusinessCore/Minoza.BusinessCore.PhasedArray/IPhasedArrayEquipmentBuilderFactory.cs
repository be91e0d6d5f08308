// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Creates the builders of phased array probes.
    /// </summary>
    public interface IPhasedArrayEquipmentBuilderFactory
    {
        /// <summary>
        /// A builder of probes of the given configuration, starting from an "Unknown" probe on an "Unknown" wedge.
        /// </summary>
        IPhasedArrayProbeBuilder CreateProbeBuilder(ProbeConfigurationType probeConfigurationType);

        /// <summary>
        /// A builder of probes in contact with the part.
        /// </summary>
        IPhasedArrayContactProbeBuilder CreateContactProbeBuilder();

        /// <summary>
        /// A builder of probes coupled through water, starting from a "Water" wedge.
        /// </summary>
        IPhasedArrayProbeBuilder CreateWaterProbeBuilder();
    }
}
