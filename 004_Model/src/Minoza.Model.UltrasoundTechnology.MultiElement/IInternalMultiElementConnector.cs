using System;
using System.Collections.Generic;
using Minoza.Model.Probe;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// The phased array connectors, with what the model needs inside.
    /// </summary>
    internal interface IInternalMultiElementConnector : IMultiElementConnector
    {
        /// <summary>
        /// Gets probe assembly from connector index.
        /// </summary>
        IInternalProbeAssembly GetProbeAssemblyFromConnectorIndex(ConnectorIdentifier connectorIdentifier);

        /// <summary>
        /// Raises add group event.
        /// </summary>
        IGroup RaiseAddGroupEvent(IGroup sourceGroup, ConnectorIdentifier connectorIdentifier, IInternalProbeAssembly probeAssembly);

        /// <summary>
        /// Raises add new group event.
        /// </summary>
        IGroup RaiseAddNewGroupEvent(ConnectorIdentifier connectorIdentifier, ProbeAssembly probeAssembly);

        /// <summary>
        /// Raises the change of whether a group can be added.
        /// </summary>
        bool RaiseCanAddGroup(IProbeAssembly probeAssembly = null);

        /// <summary>
        /// Raises the change of whether a group can be cloned.
        /// </summary>
        bool RaiseCanCloneGroup(IGroup group);

        /// <summary>
        /// Raises the change of whether a group can be cloned on its probe.
        /// </summary>
        bool RaiseCanCloneGroupOnProbe(IGroup group, IProbeAssembly probeAssembly);

        /// <summary>
        /// Occurs when add group.
        /// </summary>
        event Func<IGroup, ConnectorIdentifier, IInternalProbeAssembly, IGroup> AddGroup;

        /// <summary>
        /// Occurs when add new group.
        /// </summary>
        event Func<ConnectorIdentifier, ProbeAssembly, IGroup> AddNewGroup;

        /// <summary>
        /// Occurs when can add one default group.
        /// </summary>
        event Func<IProbeAssembly, bool> CanAddOneDefaultGroup;

        /// <summary>
        /// Occurs when can clone group.
        /// </summary>
        event Func<IGroup, bool> CanCloneGroup;

        /// <summary>
        /// Occurs when can clone group on probe.
        /// </summary>
        event Func<IGroup, IProbeAssembly, bool> CanCloneGroupOnProbe;

        /// <summary>
        /// Occurs when can clone probe assembly event.
        /// </summary>
        event Func<IProbeAssembly, bool> CanCloneProbeAssemblyEvent;

        /// <summary>
        /// Occurs when clone probe assembly groups.
        /// </summary>
        event Func<IProbeAssembly, IInternalProbeAssembly, ConnectorIdentifier, IReadOnlyList<IGroup>> CloneProbeAssemblyGroups;

        /// <summary>
        /// Raises the change of whether a probe assembly can be added.
        /// </summary>
        void NotifyCanAddProbeAssemblyChanged();
    }
}
