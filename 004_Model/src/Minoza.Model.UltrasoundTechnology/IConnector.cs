using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Probe;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// A connector of the instrument, on which probe assemblies are plugged.
    /// </summary>
    public interface IConnector
    {
        /// <summary>
        /// Gets the probe assemblies.
        /// </summary>
        IObservableReadOnlyList<IProbeAssembly> ProbeAssemblies { get; }

        /// <summary>
        /// Gets whether a probe assembly can be added (with its default group).
        /// </summary>
        IValueProperty<bool> CanAddProbeAssembly { get; }

        /// <summary>
        /// Adds a probe assembly on the next free connector, with a new group.
        /// </summary>
        IProbeAssembly AddProbeAssembly();

        /// <summary>
        /// Adds a probe assembly on the given connector, with a new group.
        /// </summary>
        IProbeAssembly AddProbeAssembly(ConnectorIdentifier connectorId);

        /// <summary>
        /// Tells whether a probe assembly can be added on the given connector.
        /// </summary>
        bool CanAddProbeAssemblyOnConnector(ConnectorIdentifier connectorIdentifier);

        /// <summary>
        /// Tells whether a probe assembly can be cloned with its groups.
        /// </summary>
        bool CanCloneProbeAssembly(IProbeAssembly probeAssembly);

        /// <summary>
        /// Clones a probe assembly and its groups on the next free connector.
        /// </summary>
        IProbeAssembly CloneProbeAssembly(IProbeAssembly probeAssembly);

        /// <summary>
        /// Removes a probe assembly, and the groups using it when <paramref name="autoRemoveGroups"/> is true.
        /// </summary>
        void RemoveProbeAssembly(IProbeAssembly probeAssembly, bool autoRemoveGroups = false);
    }
}
