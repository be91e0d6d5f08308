/*
 * Internal connector contract. Most group and probe-assembly decisions are delegated to
 * subscribers through value-returning Func events. A set of Raise methods, paired by name with
 * several of those events, invoke them. There are also lookups between connector identifiers and
 * probe assemblies, and a call that adds a probe assembly from the business connector.
 */
using System;
using System.Collections.Generic;
using Minoza.Model.Probe;

namespace Minoza.Model.UltrasoundTechnology
{
    internal interface IInternalConnectorBase
    {
        /// <summary>
        /// Func events return a value to whoever invokes them. If several handlers subscribe,
        /// invoking the delegate returns only the last handler's result.
        /// </summary>
        event Func<ConnectorIdentifier, ProbeAssembly, IGroup> AddNewGroup;

        event Func<IGroup, ConnectorIdentifier, IInternalProbeAssembly, IGroup> AddGroup;

        event Func<IProbeAssembly, bool> CanAddOneDefaultGroup;

        event Func<IGroup, bool> CanCloneGroup;

        event Func<IGroup, IProbeAssembly, bool> CanCloneGroupOnProbe;

        event Func<IProbeAssembly, bool> CanCloneProbeAssemblyEvent;

        event Func<IProbeAssembly, IInternalProbeAssembly, ConnectorIdentifier, IReadOnlyList<IGroup>> CloneProbeAssemblyGroups;

        IInternalProbeAssembly GetProbeAssemblyFromConnectorIndex(ConnectorIdentifier connectorIdentifier);

        /// <summary>
        /// Reports through the bool whether the probe assembly has a connector identifier, and
        /// gives that identifier as an out value.
        /// </summary>
        bool GetConnectorIdentifierFromProbeAssembly(IProbeAssembly probeAssembly, out ConnectorIdentifier connectorIdentifier);

        /// <summary>
        /// Returns the concrete ProbeAssembly, which is the type RaiseAddNewGroupEvent then takes.
        /// </summary>
        ProbeAssembly AddProbeAssemblyFromBusinessConnector(ConnectorIdentifier connectorIdentifier);

        IGroup RaiseAddNewGroupEvent(ConnectorIdentifier connectorIdentifier, ProbeAssembly probeAssembly);

        IGroup RaiseAddGroupEvent(IGroup sourceGroup, ConnectorIdentifier connectorIdentifier, IInternalProbeAssembly probeAssembly);

        bool RaiseCanCloneGroup(IGroup group);

        bool RaiseCanCloneGroupOnProbe(IGroup group, IProbeAssembly probeAssembly);

        bool RaiseCanAddGroup(IProbeAssembly probeAssembly);

        void NotifyCanAddProbeAssemblyChanged();
    }
}
