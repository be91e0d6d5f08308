// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Creates the builders of conventional probes.
    /// </summary>
    public sealed class ConventionalEquipmentBuilderFactory : IConventionalEquipmentBuilderFactory
    {
        private const double WedgeVelocity = 2330.0;
        private const double WaterVelocity = 1480.0;

        /// <summary>
        /// A builder of probes made of a transducer and a wedge, starting from an "Unknown" transducer on an "Unknown" wedge.
        /// </summary>
        public IConventionalProbeBuilder CreateDualProbeBuilder()
        {
            return new ConventionalProbeBuilder("Unknown", WedgeVelocity);
        }

        /// <summary>
        /// A builder of probes in contact with the part.
        /// </summary>
        public IConventionalContactProbeBuilder CreateContactProbeBuilder()
        {
            return new ConventionalCouplingProbeBuilder("Contact", 0.0);
        }

        /// <summary>
        /// A builder of probes coupled through water.
        /// </summary>
        public IConventionalWaterProbeBuilder CreateWaterProbeBuilder()
        {
            return new ConventionalCouplingProbeBuilder("Water", WaterVelocity);
        }
    }
}
