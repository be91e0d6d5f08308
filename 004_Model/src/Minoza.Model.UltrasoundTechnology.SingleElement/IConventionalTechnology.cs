using System.Collections.Generic;

namespace Minoza.Model.UltrasoundTechnology.SingleElement
{
    /// <summary>
    /// The conventional technology: its connectors and the groups it creates.
    /// </summary>
    public interface IConventionalTechnology
    {
        /// <summary>
        /// Gets the conventional (UT-UT) connectors.
        /// </summary>
        ISingleElementConnector Connector { get; }

        /// <summary>
        /// Tells whether a group can be created on a conventional connector.
        /// </summary>
        bool CanCreateGroup();

        /// <summary>
        /// Creates a group on a probe assembly of the conventional connectors.
        /// </summary>
        IGroup CreateGroup(Minoza.Model.Probe.IProbeAssembly probeAssembly);

        /// <summary>
        /// Gets the identifiers of the conventional connectors.
        /// </summary>
        IReadOnlyList<ConnectorIdentifier> AvailableSingleElementConnectors { get; }
    }
}
