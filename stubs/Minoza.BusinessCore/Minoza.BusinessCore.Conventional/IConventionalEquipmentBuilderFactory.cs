// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Creates the builders of conventional probes.
    /// </summary>
    public interface IConventionalEquipmentBuilderFactory
    {
        /// <summary>
        /// A builder of probes made of a transducer and a wedge, starting from an "Unknown" transducer on an "Unknown" wedge.
        /// </summary>
        IConventionalProbeBuilder CreateDualProbeBuilder();

        /// <summary>
        /// A builder of probes in contact with the part.
        /// </summary>
        IConventionalContactProbeBuilder CreateContactProbeBuilder();

        /// <summary>
        /// A builder of probes coupled through water.
        /// </summary>
        IConventionalWaterProbeBuilder CreateWaterProbeBuilder();
    }
}
