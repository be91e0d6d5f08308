using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.PhasedArray;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// The probes of the model: factory, user and special ones.
    /// </summary>
    public interface IProbeDataSources
    {
        /// <summary>
        /// Gets all the probes.
        /// </summary>
        IProbeCollection AllProbes { get; }

        /// <summary>
        /// Gets the factory probes.
        /// </summary>
        IProbeCollection FactorySource { get; }

        /// <summary>
        /// Gets the probe factory.
        /// </summary>
        IProbeFactory ProbeFactory { get; }

        /// <summary>
        /// Gets the user probes.
        /// </summary>
        IProbeCollection UserSource { get; }

        /// <summary>
        /// Gets the special probes (contact and unknown wedges and probes).
        /// </summary>
        IProbeCollection SpecialProbes { get; }

        /// <summary>
        /// Stores a conventional probe that the databases lack and returns the probe to use.
        /// </summary>
        IConventionalProbe GetValidConventionalProbe(IConventionalProbe originalProbe, ConnectorIdentifier connectorIdentifier);

        /// <summary>
        /// Stores a phased array probe that the databases lack and returns the probe to use.
        /// </summary>
        IPhasedArrayProbe GetValidPhasedArrayProbe(IPhasedArrayProbe originalProbe);

        /// <summary>
        /// Reloads the user probes.
        /// </summary>
        void RefreshUserSources();
    }
}
