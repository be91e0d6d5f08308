/*
 * Builds the single-element and multi-element connector models of a phased array instrument from
 * the adapter configured on its first business connector, and sends group creation and cloning to
 * the matching model. The constructor requires that adapter and builds each model from one of its
 * connector lists. Each model also gets a check that reports whether any group uses a given
 * connector. When the adapter changes, both models are rebuilt from it, keeping their current
 * setup, and AdapterChanged is raised. Attach, detach, apply-setup and extract-setup calls are
 * passed through to both models.
 */
using System;
using System.Linq;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.PhasedArray;
using Minoza.Model.File;
using Minoza.Model.Playback;
using Minoza.Model.Probe;
using Minoza.Model.Setup;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology.SingleElement;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    internal class PhasedArrayTechnology : IInternalPhasedArrayTechnology
    {
        private readonly SingleElementConnector _singleElementConnector;
        private readonly MultiElementConnector _multiElementConnector;
        /// <summary>
        /// The first entry of the business technology's connectors; every adapter lookup below goes
        /// through it.
        /// </summary>
        private readonly IPhasedArrayConnector _businessMainConnector;
        private readonly IContextGroupList _groups;

        public IMultiElementConnector MultiElementConnector
        {
            get { return _multiElementConnector; }
        }
        public ISingleElementConnector SingleElementConnector
        {
            get { return _singleElementConnector; }
        }

        public IInternalMultiElementConnector InternalMultiElementConnector
        {
            get { return _multiElementConnector; }
        }

        public IInternalSingleElementConnector InternalSingleElementConnector
        {
            get { return _singleElementConnector; }
        }

        public Minoza.BusinessCore.PhasedArray.IPhasedArrayTechnology BusinessTechnology { get; }

        public event Action AdapterChanged;

        public PhasedArrayTechnology(ProbeDataSources probeDataSources, Minoza.BusinessCore.PhasedArray.IPhasedArrayTechnology businessTechnology, 
                                     IContextGroupList groups,
                                     IMechanical businessMechanical,
                                     IGroupRemover groupRemover,
                                     ISpecimen specimen,
                                     PhasedArrayTechnologySetup phasedArrayTechnologySetup,
                                     ILocalSettings localSettings, 
                                     IPlaybackCommandManager playbackCommandManager)
        {
            if (probeDataSources == null) throw new ArgumentNullException("probeDataSources");
            if (businessTechnology == null) throw new ArgumentNullException("businessTechnology");
            if (groups == null) throw new ArgumentNullException("groups");
            if (businessMechanical == null) throw new ArgumentNullException("businessMechanical");
            // The connector count is checked before the adapter, so FirstOrDefault cannot return
            // null on the next line.
            if (businessTechnology.Connectors.Count == 0) throw new ArgumentException("Need at least one phased array connector.");
            if (businessTechnology.Connectors.Values.FirstOrDefault().ConfiguredAdapter.Value == null) throw new ArgumentException("No adapter configured on phased array connector.");
            if (groupRemover == null) throw new ArgumentNullException("groupRemover");
            if (specimen == null) throw new ArgumentNullException("specimen");

            BusinessTechnology = businessTechnology;
            _businessMainConnector = BusinessTechnology.Connectors.Values.FirstOrDefault();
            _groups = groups;

            // Both models are built from the adapter's lists and receive a usage check that reads
            // the current group list on each call. Their answers therefore follow later group
            // changes without the models being rebuilt.
            _singleElementConnector = new SingleElementConnector(probeDataSources,
                                                                 groupRemover,
                                                                 specimen,
                                                                 _businessMainConnector.ConfiguredAdapter.Value.ConventionalConnectors,
                                                                 IsConventionalConnectorUsed,
                                                                 businessMechanical,
                                                                 true,
                                                                 _businessMainConnector.PulserVoltage,
                                                                 phasedArrayTechnologySetup.SingleElementConnectorSetup,
                                                                 playbackCommandManager);

            _multiElementConnector = new MultiElementConnector(probeDataSources,
                                                               groupRemover,
                                                               specimen,
                                                               _businessMainConnector,
                                                               _businessMainConnector.ConfiguredAdapter.Value.PhasedArrayConnectors,
                                                               IsPhasedArrayConnectorUsed,
                                                               businessMechanical,
                                                               phasedArrayTechnologySetup.MultiElementConnectorSetup,
                                                               localSettings,
                                                               playbackCommandManager);

            _businessMainConnector.ConfiguredAdapter.ValueChanged += OnConfiguredAdapterValueChanged;
        }

        internal void AttachToBusiness()
        {
            _singleElementConnector.AttachToBusiness(_businessMainConnector.ConfiguredAdapter.Value.ConventionalConnectors,
                                                     _businessMainConnector.PulserVoltage);

            _multiElementConnector.AttachToBusiness(_businessMainConnector.ConfiguredAdapter.Value.PhasedArrayConnectors);

            // Adds the adapter handler again. Since the constructor adds it too, this call is
            // meant to balance an earlier DetachFromBusiness; otherwise the handler would run
            // twice per change.
            _businessMainConnector.ConfiguredAdapter.ValueChanged += OnConfiguredAdapterValueChanged;
        }

        internal void DetachFromBusiness()
        {
            // Removes the handler added by the constructor or by AttachToBusiness.
            _businessMainConnector.ConfiguredAdapter.ValueChanged -= OnConfiguredAdapterValueChanged;

            _singleElementConnector.DetachFromBusiness();
            _multiElementConnector.DetachFromBusiness();
        }

        private bool IsPhasedArrayConnectorUsed(IPhasedArrayConnector connector)
        {
            // Linear scan of the groups: a connector is in use if any group's ConnectorIdentifier
            // equals its identifier. An empty group list means no connector is in use.
            for (int i = 0; i < _groups.Count; i++)
            {
                if (connector.Identifier == _groups[i].ConnectorIdentifier)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan as IsPhasedArrayConnectorUsed, for conventional connectors.
        /// </summary>
        private bool IsConventionalConnectorUsed(IConventionalConnector connector) 
        {
            for (int i = 0; i < _groups.Count; i++)
            {
                if (connector.Identifier == _groups[i].ConnectorIdentifier)
                {
                    return true;
                }
            }

            return false;
        }

        public bool CanCreateGroup(Technology groupTechnology, IProbeAssembly probeAssembly = null)
        {
            // The choice follows the requested technology: SingleElement goes to the
            // single-element model, and every other technology goes to the multi-element model. A
            // null probeAssembly is passed on as is.
            if (groupTechnology == Technology.SingleElement)
            {
                return InternalSingleElementConnector.RaiseCanAddGroup(probeAssembly);
            }
            else
            {
                return InternalMultiElementConnector.RaiseCanAddGroup(probeAssembly);
            }
        }

        public IGroup CreateGroup(Technology technology, IProbeAssembly probeAssembly)
        {
            if (probeAssembly == null) throw new ArgumentNullException("probeAssembly");

            // Only the model's own ProbeAssembly type is accepted; any other IProbeAssembly
            // implementation is rejected.
            ProbeAssembly probeModel = probeAssembly as ProbeAssembly;
            if (probeModel == null) throw new ArgumentException("Can't create a group using this probe; this probe does not exists in our list.");

            // Resolved first, so an assembly unknown to the chosen model throws ArgumentException
            // before any group event is raised.
            ConnectorIdentifier connectorIdentifier = GetConnectorIdentifierFromProbeAssembly(probeModel);

            // Unlike CanCreateGroup, the target model here is chosen by the probe's connector
            // type; the technology argument is not read.
            if (probeModel.ConnectorIdentifier.ConnectorType == ConnectorType.SingleElement)
            {
                return InternalSingleElementConnector.RaiseAddNewGroupEvent(connectorIdentifier, probeModel);
            }
            else
            {
                return InternalMultiElementConnector.RaiseAddNewGroupEvent(connectorIdentifier, probeModel);
            }
        }

        private ConnectorIdentifier GetConnectorIdentifierFromProbeAssembly(IProbeAssembly probeAssembly)
        {
            ConnectorIdentifier connectorIdentifier;

            // The probe's connector type decides which model is asked to map it to a connector
            // identifier; a false result from that model becomes an ArgumentException.
            if (probeAssembly.ConnectorIdentifier.ConnectorType == ConnectorType.SingleElement)
            {
                if (!_singleElementConnector.GetConnectorIdentifierFromProbeAssembly(probeAssembly, out connectorIdentifier))
                    throw new ArgumentException("This probe does not exists in our list.");
            }
            else
            {
                if (!_multiElementConnector.GetConnectorIdentifierFromProbeAssembly(probeAssembly, out connectorIdentifier))
                    throw new ArgumentException("This probe does not exists in our list.");
            }

            return connectorIdentifier;
        }

        public bool CanCloneGroup(IGroup sourceGroup)
        {
            if (sourceGroup == null)
                return false;

            // Without a target probe, the multi-element model alone decides whether a group can be
            // cloned, whatever the source group's technology.
            return InternalMultiElementConnector.RaiseCanCloneGroup(sourceGroup);
        }

        public bool CanCloneGroup(IGroup sourceGroup, IProbeAssembly probeAssembly)
        {
            if (sourceGroup == null)
                return false;

            if (probeAssembly == null) return false;

            // Checks run in this order: null arguments, then probe membership in either model, the
            // base clone check, technology compatibility, and finally the multi-element model's
            // per-probe check. The first failure returns false.
            if (!SingleElementConnector.ProbeAssemblies.Contains(probeAssembly)
                && !MultiElementConnector.ProbeAssemblies.Contains(probeAssembly)) return false;

            if (!CanCloneGroup(sourceGroup))
                return false;

            if (!IsTechnologyCompatible(sourceGroup.GroupTechnology.Value, probeAssembly.ConnectorIdentifier.ConnectorType))
                return false;

            if (!InternalMultiElementConnector.RaiseCanCloneGroupOnProbe(sourceGroup, probeAssembly))
                return false;

            return true;
        }

        private static bool IsTechnologyCompatible(Technology groupTechnology, ConnectorType probeAssemblyConnectorType)
        {
            // && binds tighter than ||, so this reads as two pairings: a single-element probe
            // takes only SingleElement groups, and a multi-element probe takes any other
            // technology. For example, a SingleElement group on a MultiElement probe gives false.
            return probeAssemblyConnectorType == ConnectorType.SingleElement && groupTechnology == Technology.SingleElement ||
                   probeAssemblyConnectorType == ConnectorType.MultiElement && groupTechnology != Technology.SingleElement;
        }

        public IGroup CloneGroup(IGroup sourceGroup, IProbeAssembly newProbeAssembly)
        {
            // CanCloneGroup has already confirmed that the probe belongs to one of the models, so
            // the identifier lookup below is expected to succeed.
            if (!CanCloneGroup(sourceGroup, newProbeAssembly)) throw new InvalidOperationException("Cannot clone this group on this probe assembly.");

            ConnectorIdentifier connectorIdentifier = GetConnectorIdentifierFromProbeAssembly(newProbeAssembly);
            IInternalProbeAssembly internalProbeAssembly;

            if (newProbeAssembly.ConnectorIdentifier.ConnectorType == ConnectorType.SingleElement)
            {
                // The internal probe assembly is looked up in the model by connector identifier,
                // rather than taken from the argument, before the group event is raised with it.
                internalProbeAssembly = InternalSingleElementConnector.GetProbeAssemblyFromConnectorIndex(connectorIdentifier);
                return InternalSingleElementConnector.RaiseAddGroupEvent(sourceGroup, connectorIdentifier, internalProbeAssembly);
            }
            else
            {
                internalProbeAssembly = InternalMultiElementConnector.GetProbeAssemblyFromConnectorIndex(connectorIdentifier);
                return InternalMultiElementConnector.RaiseAddGroupEvent(sourceGroup, connectorIdentifier, internalProbeAssembly);
            }
        }


        public void OnGroupQuantityChanged()
        {
            // Both models are asked to drop unused probe assemblies after the number of groups
            // changes; the usage checks they were given read the current group list.
            _singleElementConnector.RemoveUnusedProbeAssemblies();
            _multiElementConnector.RemoveUnusedProbeAssemblies();
        }

        private void OnConfiguredAdapterValueChanged(object sender, EventArgs e)
        {
            var configuredAdapter = _businessMainConnector.ConfiguredAdapter.Value;

            // A null adapter leaves both models as they are and raises no AdapterChanged.
            if (configuredAdapter == null)
                return;

            // ExtractSetup is evaluated as an argument before UpdateConnectors runs, so each model
            // is rebuilt with a snapshot of the settings taken from its old connectors.
            _singleElementConnector.UpdateConnectors(configuredAdapter.ConventionalConnectors, _businessMainConnector.PulserVoltage, _singleElementConnector.ExtractSetup());
            _multiElementConnector.UpdateConnectors(configuredAdapter.PhasedArrayConnectors, _businessMainConnector.PulserVoltage, _multiElementConnector.ExtractSetup());
            // Raised only after both models are updated, so listeners see the new connectors.
            AdapterChanged?.Invoke();
        }

        internal void ApplySetup(PhasedArrayTechnologySetup setup)
        {
            _singleElementConnector.ApplySetup(setup.SingleElementConnectorSetup);
            _multiElementConnector.ApplySetup(setup.MultiElementConnectorSetup);
        }

        internal PhasedArrayTechnologySetup ExtractSetup()
        {
            // Pairs with ApplySetup: each part comes from the model it is later applied to.
            return new PhasedArrayTechnologySetup
            {
                SingleElementConnectorSetup = _singleElementConnector.ExtractSetup(),
                MultiElementConnectorSetup = _multiElementConnector.ExtractSetup()
            };
        }

        public void SetDualLinearCorrosionAvailabilityForCurrentGroup(bool isAvailable)
        {
            // Handled entirely by the multi-element model.
            _multiElementConnector.SetDualLinearCorrosionAvailabilitForCurrentGroup(isAvailable);
        }
    }
}
