/*
 * Keeps an observable list of probe assemblies in step with a dictionary of business connectors,
 * with at most one assembly per connector. Derived classes supply the connector- and
 * probe-specific hooks, and this base builds ConfiguredProbe objects from the business probes,
 * names the assemblies, and decides whether another assembly can be added or cloned. Group
 * decisions are handed to subscribers of the Func events. Two lists stay index-aligned: the public
 * ProbeAssemblies and ProbeAssembliesInformations, which stores each assembly's connector and
 * change handlers. Changes flow both ways: business ValueChanged events refresh model probes, and
 * model ProbeChanged or WedgeChanged events push the model probe back into the business connector,
 * while per-side flags suppress the echo. The constructor only validates and stores its inputs;
 * AttachToBusiness or UpdateConnectors builds the assemblies and subscriptions, and
 * DetachFromBusiness removes them.
 */
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.PhasedArray;
using Minoza.Model.Playback;
using Minoza.Model.Probe;
using Minoza.Model.Setup;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// TConnector is the business connector type and TProbe the business probe type that derived
    /// classes read from it. Both are constrained to reference types, so probe values here can be
    /// null-checked and compared with != to detect a changed configured probe.
    /// </summary>
    internal abstract class ConnectorBase<TConnector, TProbe> : IConnector, IInternalConnectorBase where TConnector : class where TProbe : class
    {
        /// <summary>
        /// Handed unchanged to every ProbeAssembly this class constructs.
        /// </summary>
        protected readonly Specimen.ISpecimen Specimen;
        /// <summary>
        /// The property object lives as long as the connector. Only its source ChoiceValue is
        /// swapped: AttachToBusiness and UpdateConnectors set a new one and DetachFromBusiness sets
        /// it to null.
        /// </summary>
        private readonly ChoiceProperty<double> _pulserVoltages;
        private readonly IProbeCollection _allProbes;
        /// <summary>
        /// Decides which business connectors get an assembly during a rebuild, and which lose
        /// theirs in RemoveUnusedProbeAssemblies.
        /// </summary>
        private readonly Predicate<TConnector> _isConnectorUsed;
        /// <summary>
        /// True only inside a pulser-side GetDisableProbeSynchronisationWrapper scope. While it is
        /// set, pulser events are ignored in both directions, and any UpdateConnectors call returns
        /// immediately.
        /// </summary>
        private bool _ignoreProbePulserBusinessEvent;
        /// <summary>
        /// Receiver-side counterpart of the pulser flag. It only silences receiver events and has
        /// no effect on UpdateConnectors.
        /// </summary>
        private bool _ignoreProbeReceiverBusinessEvent;
        /// <summary>
        /// Each business ValueChanged subscription is stored with the exact delegate used, so
        /// UnregisterProbeAssembliesFromConnectorEvents can remove the same instances and then
        /// clear the list.
        /// </summary>
        private readonly List<Tuple<IObservableValue<TProbe>, EventHandler>> _connectorEventHandlers;
        private readonly IGroupRemover _groupRemover;
        /// <summary>
        /// Read-only computed value behind CanAddProbeAssembly. NotifyCanAddProbeAssemblyChanged
        /// raises its change notification.
        /// </summary>
        private readonly ObservableValue<bool> _canAddProbeAssemblyValue;
        private readonly ValueProperty<bool> _canAddProbeAssemblyProperty;
        /// <summary>
        /// Index-aligned with ProbeAssembliesInformations. Every add, remove or rebuild updates
        /// both lists at the same position, and RegisterAssemblies and UnregisterAssemblies throw
        /// if their counts differ.
        /// </summary>
        private readonly LocalObservableList<ProbeAssembly> _probeAssemblies;
        private readonly IPlaybackCommandManager _playbackCommandManager;

        public IChoiceProperty<double> PulserVoltages
        {
            get { return _pulserVoltages; }
        }

        public IValueProperty<bool> CanAddProbeAssembly
        {
            get { return _canAddProbeAssemblyProperty; }
        }

        /// <summary>
        /// Replaced by AttachToBusiness and UpdateConnectors. Several methods call First() on it,
        /// so it must hold at least one entry, which the constructor and UpdateConnectors check.
        /// Its enumeration order decides which free connector GetNextFreeConnector picks and the
        /// order in which assemblies are built and numbered.
        /// </summary>
        protected IReadOnlyDictionary<ConnectorIdentifier, TConnector> BusinessConnectors { get; private set; }
        protected IMechanical BusinessMechanical { get; }
        protected ProbeDataSources ProbeDataSources { get; }
        /// <summary>
        /// Entry i belongs to _probeAssemblies[i]. It records that assembly's connector and the
        /// four handler delegates subscribed to its probes.
        /// </summary>
        protected List<ProbeAssemblyInformation> ProbeAssembliesInformations { get; }

        protected abstract void ConfigureDefaultProbe(ConnectorIdentifier connectorIdentifier, bool isPulserProbe);

        /// <summary>
        /// The receiver-side result is null-checked wherever it is used, but the pulser-side result
        /// is dereferenced directly, so derived classes must return a value for the pulser.
        /// </summary>
        protected abstract IObservableValue<TProbe> GetConfiguredProbeValue(ConnectorIdentifier connectorIdentifier, bool isPulserProbe);

        /// <summary>
        /// A null result makes CreateProbeFromBusinessConnector return no model probe. In
        /// UpdateProbeFromBusinessConnector it removes the whole model assembly.
        /// </summary>
        protected abstract TProbe GetValidConfiguredProbe(ConnectorIdentifier connectorIdentifier, bool isPulserProbe);

        protected abstract ProbeKey GetTransducerProbeKey(TProbe probe);

        protected abstract ProbeKey GetWedgeProbeKey(TProbe probe);

        /// <summary>
        /// The flag is called isReceiver here, and callers pass the negation of their isPulserProbe
        /// flag.
        /// </summary>
        protected abstract IProbePositioning GetProbePositioning(ConnectorIdentifier connectorIdentifier, bool isReceiver);

        protected abstract bool IsIntegratedWedge(TProbe probe);

        protected abstract void ConfigureProbeInBusinessConnector(IInternalProbe probe, ConnectorIdentifier connectorIdentifier, bool isPulserProbe);

        protected abstract void ConfigureProbeInBusinessConnector(ConnectorIdentifier connectorIdentifier, TProbe businessProbe, bool isPulserProbe);

        protected abstract void ChangeBusinessProbeSerialNumber(ConnectorIdentifier connectorIdentifier, TProbe businessProbe, bool isPulserProbe);

        protected abstract IBoundedValue<uint> GetBusinessConnectorPulserIndex(TConnector businessConnector);

        protected abstract IBoundedValue<uint> GetBusinessConnectorReceiverIndex(TConnector businessConnector);

        /// <summary>
        /// CopyProbeValues and CloneProbeAssembly pass a null connector identifier, so
        /// implementations must accept null.
        /// </summary>
        protected abstract bool IsProbeCompatible(ProbeKey probeKey, ConnectorIdentifier connectorIdentifier);

        /// <summary>
        /// probeIndex is a 1-based position in the assembly list, so the first assembly is asked
        /// for with 1.
        /// </summary>
        protected abstract string GetProbeName(int probeIndex, ConnectorIdentifier connectorIdentifier);

        protected abstract bool IsProbeConfigurationTypeSupported(ConnectorIdentifier connectorIdentifier, ProbeConfigurationType probeConfigurationType);

        /// <summary>
        /// Returns readonly list of available ProbeAssemblies in the connector.
        /// Add/Clone/Delete/Edit operations should not be done using this list.
        /// Please use provided methods
        /// (ie AddProbeAssembly, CloneProbeAssembly, RemoveProbeAssembly)
        /// </summary>
        public IObservableReadOnlyList<IProbeAssembly> ProbeAssemblies
        {
            get { return _probeAssemblies; }
        }

        /// <summary>
        /// Group handling lives with the subscribers. The Raise helpers return null when no handler
        /// is attached, or false for the bool ones, so with no CanAddOneDefaultGroup subscriber
        /// nothing can be added.
        /// </summary>
        public event Func<ConnectorIdentifier, ProbeAssembly, IGroup> AddNewGroup;
        public event Func<IGroup, ConnectorIdentifier, IInternalProbeAssembly, IGroup> AddGroup;
        public event Func<IProbeAssembly, bool> CanAddOneDefaultGroup;
        public event Func<IGroup, bool> CanCloneGroup;
        public event Func<IGroup, IProbeAssembly, bool> CanCloneGroupOnProbe;
        public event Func<IProbeAssembly, bool> CanCloneProbeAssemblyEvent;
        public event Func<IProbeAssembly, IInternalProbeAssembly, ConnectorIdentifier, IReadOnlyList<IGroup>> CloneProbeAssemblyGroups;


        /// <summary>
        /// Throws for any null dependency, a null AllProbes or an empty connector dictionary. It
        /// creates no assemblies and subscribes to no business event.
        /// </summary>
        protected ConnectorBase(ProbeDataSources probeDataSources, IGroupRemover groupRemover,
            IReadOnlyDictionary<ConnectorIdentifier, TConnector> businessConnectors, Predicate<TConnector> isConnectorUsed, IMechanical businessMechanical,
            IChoiceValue<double> pulserVoltages, Specimen.ISpecimen specimen, IPlaybackCommandManager playbackCommandManager)
        {
            if (probeDataSources == null)
            {
                throw new ArgumentNullException(nameof(probeDataSources));
            }
            if (probeDataSources.AllProbes == null)
            {
                throw new ArgumentNullException(nameof(probeDataSources.AllProbes));
            }
            if (groupRemover == null)
            {
                throw new ArgumentNullException(nameof(groupRemover));
            }
            if (businessConnectors == null)
            {
                throw new ArgumentNullException(nameof(businessConnectors));
            }
            if (businessConnectors.Count == 0)
            {
                throw new ArgumentException(nameof(businessConnectors));
            }
            if (isConnectorUsed == null)
            {
                throw new ArgumentNullException(nameof(isConnectorUsed));
            }
            if (businessMechanical == null)
            {
                throw new ArgumentNullException(nameof(businessMechanical));
            }
            if (pulserVoltages == null)
            {
                throw new ArgumentNullException(nameof(pulserVoltages));
            }
            if (specimen == null)
            {
                throw new ArgumentNullException(nameof(specimen));
            }
            if (playbackCommandManager == null)
            {
                throw new ArgumentNullException(nameof(playbackCommandManager));
            }

            ProbeDataSources = probeDataSources;
            _groupRemover = groupRemover;
            _allProbes = probeDataSources.AllProbes;
            BusinessConnectors = businessConnectors;
            _isConnectorUsed = isConnectorUsed;
            // The observable list shares the notification lock from PropertyBuilderPool, so its
            // change notifications follow the same locking as the other built properties.
            _probeAssemblies = new LocalObservableList<ProbeAssembly>(PropertyBuilderPool.Instance.NotificationLock);
            ProbeAssembliesInformations = new List<ProbeAssemblyInformation>();
            _connectorEventHandlers = new List<Tuple<IObservableValue<TProbe>, EventHandler>>();
            BusinessMechanical = businessMechanical;
            Specimen = specimen;
            _playbackCommandManager = playbackCommandManager;

            // These two are built after the connector dictionary and lists are assigned, because
            // the can-add value is computed from them.
            InitializePulserVoltages(out _pulserVoltages, pulserVoltages);
            InitializeCanAddProbeAssembly(out _canAddProbeAssemblyProperty, out _canAddProbeAssemblyValue);
        }

        /// <summary>
        /// Swaps the voltage source and connectors, rebuilds every assembly from the connectors,
        /// then subscribes to business probe changes. It does not unsubscribe first, so calling it
        /// while subscriptions are held would leave duplicate handlers.
        /// </summary>
        protected void AttachToBusiness(IReadOnlyDictionary<ConnectorIdentifier, TConnector> businessConnectors, IChoiceValue<double> pulserVoltages)
        {
            pulserVoltages.ThrowIfNull();
            businessConnectors.ThrowIfNull();
            _pulserVoltages.ChoiceValue = pulserVoltages;
            BusinessConnectors = businessConnectors;

            // An empty setup list gives every used connector the default setup: no receiver
            // geometry, not centered and zero legs.
            UpdateProbeAssemblyList(new List<ProbeAssemblySetup>());

            // Subscriptions come after the rebuild, so building the assemblies cannot trigger
            // OnBusinessConfiguredProbeValueChanged.
            RegisterToConnectorEvents();
        }
        /// <summary>
        /// Model handlers are removed before the assemblies are disposed, and both lists are
        /// cleared together so they stay aligned at zero entries. Business subscriptions are
        /// removed last.
        /// </summary>
        public virtual void DetachFromBusiness()
        {
            _pulserVoltages.ChoiceValue = null;

            UnregisterAssemblies(_probeAssemblies, ProbeAssembliesInformations);
            DisposeProbeAssemblies(_probeAssemblies);
            _probeAssemblies.Clear();
            ProbeAssembliesInformations.Clear();

            UnregisterProbeAssembliesFromConnectorEvents();
        }

        /// <summary>
        /// Returns null when no handler is attached; AddProbeAssembly ignores the result.
        /// </summary>
        public IGroup RaiseAddNewGroupEvent(ConnectorIdentifier connectorIdentifier, ProbeAssembly probeAssembly)
        {
            return AddNewGroup?.Invoke(connectorIdentifier, probeAssembly);
        }
        public IGroup RaiseAddGroupEvent(IGroup sourceGroup, ConnectorIdentifier connectorIdentifier, IInternalProbeAssembly probeAssembly)
        {
            return AddGroup?.Invoke(sourceGroup, connectorIdentifier, probeAssembly);
        }
        /// <summary>
        /// A missing handler and a false answer both give false.
        /// </summary>
        public bool RaiseCanCloneGroup(IGroup group)
        {
            return CanCloneGroup?.Invoke(group) == true;
        }
        public bool RaiseCanCloneGroupOnProbe(IGroup group, IProbeAssembly probeAssembly)
        {
            return CanCloneGroupOnProbe?.Invoke(group, probeAssembly) == true;
        }
        /// <summary>
        /// For a conventional connector with a single pulser index, adding is allowed only when no
        /// assembly already sits on that connector. Otherwise the assembly count must be below the
        /// connector count: with 4 connectors, 2 assemblies gives true and 4 gives false.
        /// </summary>
        private bool CanAddProbeAssemblyWithoutGroupConsideration(ConnectorIdentifier connector)
        {
            TConnector businessConnector = BusinessConnectors[connector];
            if (IsBusinessConnectorUtonUt(businessConnector))
            {
                return ProbeAssembliesInformations.All(p => p.ConnectorIdentifier != connector);
            }
            return _probeAssemblies.Count < BusinessConnectors.Count;
        }

        /// <summary>
        /// Called with the first business connector. If that connector has a single pulser index,
        /// only one assembly in total is allowed; otherwise the same count-against-connectors rule
        /// applies.
        /// </summary>
        private bool CanAddProbeAssemblyWithoutGroupConsideration(TConnector connector)
        {
            if (IsBusinessConnectorUtonUt(connector))
            {
                return _probeAssemblies.Count < 1;
            }
            return _probeAssemblies.Count < BusinessConnectors.Count;
        }

        /// <summary>
        /// True only for a conventional connector whose PulserIndex minimum equals its maximum.
        /// Phased-array and any other connector types give false.
        /// </summary>
        private bool IsBusinessConnectorUtonUt(TConnector tconnector)
        {
            IConventionalConnector conventionalConnector = tconnector as IConventionalConnector;
            if (conventionalConnector == null)
                return false;

            // Compares the bounds of the index, not its current value.
            return conventionalConnector.PulserIndex.Minimum == conventionalConnector.PulserIndex.Maximum;
        }

        /// <summary>
        /// With the default null, the subscriber decides whether a group can be added without a
        /// specific assembly, which is how the add checks call it.
        /// </summary>
        public bool RaiseCanAddGroup(IProbeAssembly probeAssembly = null)
        {
            return CanAddOneDefaultGroup?.Invoke(probeAssembly) == true;
        }

        private bool CanCloneProbeAssemblyWithAllGroups(IProbeAssembly probeAssembly)
        {
            return CanCloneProbeAssemblyEvent?.Invoke(probeAssembly) == true;
        }
        /// <summary>
        /// Source of the CanAddProbeAssembly value. It is true only when the first connector's
        /// count rule passes and a group can be added.
        /// </summary>
        private bool CanAddProbeAssemblyWithDefaultGroup()
        {
            return CanAddProbeAssemblyWithoutGroupConsideration(BusinessConnectors.First().Value)
                && RaiseCanAddGroup();
        }

        /// <summary>
        /// Nothing in this class calls this. Callers raise it when the assembly count or group
        /// availability changes, so that listeners re-read CanAddProbeAssembly.
        /// </summary>
        public void NotifyCanAddProbeAssemblyChanged()
        {
            _canAddProbeAssemblyValue.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Rebuilds every assembly for a new connector dictionary. Business subscriptions are
        /// dropped first, the voltage source is swapped, the list is rebuilt with the given setups,
        /// and the subscriptions are recreated for the new connectors.
        /// </summary>
        public virtual void UpdateConnectors(IReadOnlyDictionary<ConnectorIdentifier, TConnector> businessConnectors, IChoiceValue<double> pulserVoltages, List<ProbeAssemblySetup> probeAssembliesSetup)
        {
            if (_ignoreProbePulserBusinessEvent)
            {
                // Ignore business event if caused by interal model change (Add/Clone/Remove)
                return;
            }

            // Uses reference equality. When the same dictionary instance is passed again, nothing
            // is rebuilt, and pulserVoltages and probeAssembliesSetup are ignored as well.
            if (businessConnectors == BusinessConnectors)
            {
                return;
            }

            if (businessConnectors == null)
            {
                throw new ArgumentNullException(nameof(businessConnectors));
            }
            if (businessConnectors.Count == 0)
            {
                throw new ArgumentException(nameof(businessConnectors));
            }
            BusinessConnectors = businessConnectors;

            // Old subscriptions point at the previous connectors' values, so they are removed
            // before the rebuild.
            UnregisterProbeAssembliesFromConnectorEvents();

            _pulserVoltages.ChoiceValue = pulserVoltages;
            UpdateProbeAssemblyList(probeAssembliesSetup);

            RegisterToConnectorEvents();
        }

        /// <summary>
        /// Unhooks and disposes the current assemblies, builds new ones for every used connector,
        /// hooks them, and then replaces both lists. Assemblies are rebuilt even on connectors that
        /// are unchanged.
        /// </summary>
        protected void UpdateProbeAssemblyList(List<ProbeAssemblySetup> probeAssembliesSetup)
        {
            UnregisterAssemblies(_probeAssemblies, ProbeAssembliesInformations);
            DisposeProbeAssemblies(_probeAssemblies);

            CreateProbeAssembliesFromBusinessConnector(BusinessConnectors, probeAssembliesSetup, out List<ProbeAssembly> probeAssemblies, out List<ProbeAssemblyInformation> probeAssemblyInformations);

            // New assemblies are hooked before they become visible, so model changes made by list
            // listeners already reach the business side.
            RegisterAssemblies(probeAssemblies, probeAssemblyInformations);
            ProbeAssembliesInformations.Clear();
            ProbeAssembliesInformations.AddRange(probeAssemblyInformations);

            // Swap runs last, so by the time observers of the public list see the new assemblies,
            // ProbeAssembliesInformations already matches them.
            _probeAssemblies.Swap(probeAssemblies);
        }

        /// <summary>
        /// Only removes model assemblies on connectors the predicate now reports as unused. Unlike
        /// RemoveProbeAssembly, it does not clear business probes or remove groups, and the
        /// remaining assemblies are renamed.
        /// </summary>
        public void RemoveUnusedProbeAssemblies()
        {
            foreach (var bc in BusinessConnectors)
            {
                if (!_isConnectorUsed(bc.Value))
                {
                    var index = GetProbeAssemblyIndexFromConnectorIdentifier(bc.Key, throwOnInvalidIndex: false);

                    if (index != -1)
                    {
                        RemoveModelProbeAssembly(index);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no assembly sits on the connector, rather than throwing.
        /// </summary>
        public IInternalProbeAssembly GetProbeAssemblyFromConnectorIndex(ConnectorIdentifier connectorIdentifier)
        {
            var index = GetProbeAssemblyIndexFromConnectorIdentifier(connectorIdentifier, false);

            if (index == -1)
            {
                return null;
            }
            else
            {
                return ProbeAssembliesInformations[index].ProbeAssembly;
            }
        }
        /// <summary>
        /// Matches on the assembly instance itself. When nothing matches, it returns false and an
        /// identifier built from uint.MaxValue, so callers must check the result.
        /// </summary>
        public bool GetConnectorIdentifierFromProbeAssembly(IProbeAssembly probeAssembly, out ConnectorIdentifier connectorIdentifier)
        {
            foreach (var probeAssemblyInformation in ProbeAssembliesInformations)
            {
                if (probeAssemblyInformation.ProbeAssembly == probeAssembly)
                {
                    connectorIdentifier = probeAssemblyInformation.ConnectorIdentifier;
                    return true;
                }
            }

            connectorIdentifier = new ConnectorIdentifier(uint.MaxValue, "");

            return false;
        }

        /// <summary>
        /// Validates against the first connector, takes the first connector without an assembly,
        /// resets its positioning, creates the assembly, and then asks subscribers to create its
        /// default group.
        /// </summary>
        public IProbeAssembly AddProbeAssembly()
        {
            // This first check uses the first connector's rule. AddProbeAssemblyOnConnector checks
            // again with the chosen connector.
            ValidateProbeAssemblyCanBeAdded(BusinessConnectors.First().Key);

            // Throws InvalidOperationException if every connector already has an assembly.
            var connector = GetNextFreeConnector();
            BusinessMechanical.ResetProbePositioning(connector);

            var probeAssembly = AddProbeAssemblyOnConnector(connector);

            // The returned group is not checked, so a missing or failed AddNewGroup handler still
            // leaves the new assembly in place.
            RaiseAddNewGroupEvent(connector, probeAssembly);

            return probeAssembly;
        }

        /// <summary>
        /// Uses the given connector instead of searching for a free one. The validation happens
        /// inside AddProbeAssemblyOnConnector, after the positioning has already been reset.
        /// </summary>
        public IProbeAssembly AddProbeAssembly(ConnectorIdentifier connectorId)
        {
            BusinessMechanical.ResetProbePositioning(connectorId);
            var probeAssembly = AddProbeAssemblyOnConnector(connectorId);

            RaiseAddNewGroupEvent(connectorId, probeAssembly);

            return probeAssembly;
        }

        /// <summary>
        /// Throws NotSupportedException if a group cannot be added or the connector is full. It
        /// configures the default pulser probe before the receiver probe, then builds the model
        /// assembly from the result.
        /// </summary>
        private ProbeAssembly AddProbeAssemblyOnConnector(ConnectorIdentifier connectorIdentifier)
        {
            ValidateProbeAssemblyCanBeAdded(connectorIdentifier);

            // First create the probes on the business connector (this actually means that it crashes if the business cannot create a default probe)
            ConfigureDefaultProbe(connectorIdentifier, isPulserProbe: true);
            ConfigureDefaultProbe(connectorIdentifier, isPulserProbe: false);

            return AddProbeAssemblyFromBusinessConnector(connectorIdentifier);
        }

        /// <summary>
        /// Copies configuration, transducer, wedge and first connectors from fromProbe onto
        /// toProbe. Unknown transducer or wedge data is recreated for the target connector, and
        /// read-only targets are skipped silently.
        /// </summary>
        public void CopyProbeValues(IInternalProbe toProbe, IProbe fromProbe, ConnectorIdentifier connectorIdentifier)
        {
            if (fromProbe == null)
            {
                throw new ArgumentNullException(nameof(fromProbe));
            }

            // Compatibility is checked with a null connector, leaving the derived class to judge
            // without a specific connector.
            if (!IsProbeCompatible(fromProbe.ConfiguredTransducer.Value.ProbeKey, null))
            {
                throw new ArgumentException($"Invalid probe type {fromProbe.ConfiguredTransducer.Value.ProbeKey.ProbeConfigurationType}.");
            }

            // The configuration is set before the transducer and wedge, so those assignments are
            // made under the copied configuration.
            toProbe.ProbeConfiguration.Value = fromProbe.ProbeConfiguration.Value;
            toProbe.ConfiguredTransducer.Value = GetProbeDataOrCloneUnknown(fromProbe.ConfiguredTransducer.Value, connectorIdentifier);
            if (!toProbe.ConfiguredWedge.IsReadOnly)
            {
                toProbe.ConfiguredWedge.Value = GetProbeDataOrCloneUnknown(fromProbe.ConfiguredWedge.Value, connectorIdentifier);
            }
            if (!toProbe.FirstPulsingConnector.IsReadOnly)
            {
                toProbe.FirstPulsingConnector.Value = fromProbe.FirstPulsingConnector.Value;
            }

            if (!toProbe.FirstReceivingConnector.IsReadOnly)
            {
                toProbe.FirstReceivingConnector.Value = fromProbe.FirstReceivingConnector.Value;
            }
            
        }

        /// <summary>
        /// Only data whose Model is "Unknown" and whose ElementType is None is replaced. It becomes
        /// a new editable unknown adapter tied to the target connector's identifier instead of the
        /// source instance; every other data object is returned as is.
        /// </summary>
        private IProbeData GetProbeDataOrCloneUnknown(IProbeData source, ConnectorIdentifier connectorIdentifier)
        {
            if (source.Model.Value == "Unknown" && source.ElementType.Value == ProbeElementType.None)
            {
                return ProbeDataSources.CreateUnknownEditableProbeAdapter(source, "Unknown", connectorIdentifier.Identifier);
            }
            return source;
        }

        /// <summary>
        /// Creates a new assembly on the next free connector and copies positioning, setup and
        /// probe values from the source. It then lets subscribers clone the groups and refreshes
        /// the pitch-catch assembly for the new connector.
        /// </summary>
        public IProbeAssembly CloneProbeAssembly(IProbeAssembly probeAssembly)
        {
            if (probeAssembly == null)
            {
                throw new ArgumentNullException(nameof(probeAssembly));
            }

            if (!IsProbeCompatible(probeAssembly.Pulser.ConfiguredTransducer.Value.ProbeKey, null))
            {
                throw new ArgumentException($"Invalid pulser probe type {probeAssembly.Pulser.ConfiguredTransducer.Value.ProbeKey.ProbeConfigurationType}.");
            }

            // The source must be one of this connector's own assemblies.
            if (GetProbeAssemblyIndex(probeAssembly) == -1)
            {
                throw new ArgumentException("Invalid probe assembly.");
            }

            ValidateProbeAssemblyCanBeAdded(BusinessConnectors.First().Key);

            var connector = GetNextFreeConnector();

            // The return value is ignored because the index check above already proved the
            // assembly is present.
            GetConnectorIdentifierFromProbeAssembly(probeAssembly, out ConnectorIdentifier sourceConnectorIdentifier);

            // Clone probe positioning:
            BusinessMechanical.CloneProbePositioning(sourceConnectorIdentifier, connector);

            var newProbeAssembly = AddProbeAssemblyOnConnector(connector);

            // The extracted setup keeps the source's connector, so that field is overwritten
            // before applying it. Otherwise the setup would point at the original connector.
            var setup = ProbeAssembly.ExtractSetup(probeAssembly);
            setup.ConnectorIdentifier = (int)connector.Identifier;

            newProbeAssembly.ApplySetup(setup);

            // Values are copied after the setup is applied, so they are not overwritten by it.
            CopyProbeValues(newProbeAssembly.InternalPulser, probeAssembly.Pulser, connector);

            // The receiver is copied only when the new pulser's wedge has element type None.
            // Otherwise the receiver keeps the defaults from ConfigureDefaultProbe.
            if (newProbeAssembly.Pulser.ConfiguredWedge.Value.ElementType.Value == ProbeElementType.None)
            {
                CopyProbeValues(newProbeAssembly.InternalReceiver, probeAssembly.Receiver.Value, connector);
            }

            // Group cloning is left to the subscriber. With no subscriber, the clone has no
            // groups.
            CloneProbeAssemblyGroups?.Invoke(probeAssembly, newProbeAssembly, connector);

            // Refreshed once with false and once with true for the new connector.
            BusinessMechanical.RefreshPitchCatchAssembly(connector.Identifier, false);
            BusinessMechanical.RefreshPitchCatchAssembly(connector.Identifier, true);


            return newProbeAssembly;
        }

        /// <summary>
        /// The model assembly is removed and unhooked first, and then both business probes on its
        /// connector are cleared. Attached groups are removed only on request.
        /// </summary>
        public void RemoveProbeAssembly(IProbeAssembly probeAssembly, bool autoRemoveGroups = false)
        {
            if (probeAssembly == null)
            {
                throw new ArgumentNullException(nameof(probeAssembly));
            }

            var probeAssemblyIndex = GetProbeAssemblyIndex(probeAssembly);
            // GetProbeAssemblyIndex returns -1 for a foreign assembly, which this check turns into
            // an ArgumentException.
            if (probeAssemblyIndex < 0 || probeAssemblyIndex >= ProbeAssembliesInformations.Count)
            {
                throw new ArgumentException(nameof(probeAssemblyIndex));
            }

            var connector = ProbeAssembliesInformations[probeAssemblyIndex].ConnectorIdentifier;

            RemoveModelProbeAssembly(probeAssemblyIndex);

            // The assembly's information entry is already gone at this point. Any business
            // ValueChanged raised by clearing the probes finds no entry in
            // OnBusinessConfiguredProbeValueChanged and is ignored.
            ConfigureProbeInBusinessConnector(connector, null, true);
            ConfigureProbeInBusinessConnector(connector, null, false);

            if (autoRemoveGroups)
            {
                // Runs after the assembly is gone, and receives the removed instance.
                _groupRemover.RemoveAttachedGroups(probeAssembly);
            }
        }


        #region User Action

        /// <summary>
        /// Same checks as ValidateProbeAssemblyCanBeAdded for one connector, but it returns false
        /// instead of throwing, including for a null identifier.
        /// </summary>
        public bool CanAddProbeAssemblyOnConnector(ConnectorIdentifier connectorIdentifier)
        {
            return connectorIdentifier != null &&
                CanAddProbeAssemblyWithoutGroupConsideration(connectorIdentifier) &&
                RaiseCanAddGroup();
        }
        /// <summary>
        /// Uses the first connector's count rule, then asks subscribers whether all of the source's
        /// groups can be cloned.
        /// </summary>
        public bool CanCloneProbeAssembly(IProbeAssembly probeAssembly)
        {
            return CanAddProbeAssemblyWithoutGroupConsideration(BusinessConnectors.First().Value) &&
                CanCloneProbeAssemblyWithAllGroups(probeAssembly);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Performs no capacity or group check itself; AddProbeAssemblyOnConnector performs those
        /// before calling it. The new assembly's index equals the current count, which sets its
        /// 1-based name position: with 2 assemblies, it is named as number 3.
        /// </summary>
        public ProbeAssembly AddProbeAssemblyFromBusinessConnector(ConnectorIdentifier connectorIdentifier)
        {
            var probeAssemblyIndex = _probeAssemblies.Count;
            ProbeAssemblySetup probeAssemblySetup = new ProbeAssemblySetup ()
            {
                ConnectorIdentifier = (int)connectorIdentifier.Identifier,
                ProbeAssemblyHasReceiver = false,
                ProbeAssemblyIsCentered = false,
                LegCount = 0
            };

            var probeAssemblyInformation = CreateProbeAssemblyInformationFromBusinessConnector(connectorIdentifier, probeAssemblyIndex, probeAssemblySetup);
            var probeAssembly = probeAssemblyInformation.ProbeAssembly;

            // Handlers are attached before the assembly is added to the lists.
            RegisterAssembly(probeAssembly, probeAssemblyInformation);

            // Both lists are appended in the same step, which keeps them aligned.
            ProbeAssembliesInformations.Add(probeAssemblyInformation);
            _probeAssemblies.Add(probeAssembly);

            return probeAssembly;
        }

        /// <summary>
        /// The group check comes first, so when neither check passes, the group message is the one
        /// thrown. The capacity message quotes the connector count even for a single-pulser-index
        /// connector, where the real limit is lower.
        /// </summary>
        private void ValidateProbeAssemblyCanBeAdded(ConnectorIdentifier c)
        {
            if (!RaiseCanAddGroup())
            {
                throw new NotSupportedException("This connector cannot add probe because it cannot add group.");
            }
            if (!CanAddProbeAssemblyWithoutGroupConsideration(c))
            {
                throw new NotSupportedException($"This connector does not support more than {BusinessConnectors.Count} probe(s).");
            }
        }

        #endregion

        #region Setup

        private void InitializeCanAddProbeAssembly(out ValueProperty<bool> canAddProbeAssemblyProperty,
            out ObservableValue<bool> canAddProbeAssemblyValue)
        {
            // The value is computed from the CanAddProbeAssemblyWithDefaultGroup method group and
            // marked read-only, so it can only change through that computation.
            canAddProbeAssemblyValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>()
                .SetValue(CanAddProbeAssemblyWithDefaultGroup)
                .SetReadOnly(true)
                .SetUnitType(UnitType.None)
                .BuildResult();

            // Read-only property wrapper exposed as CanAddProbeAssembly.
            canAddProbeAssemblyProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>()
                .SetSourceValue(canAddProbeAssemblyValue)
                .SetReadOnly(true)
                .BuildResult();
        }

        /// <summary>
        /// Builds an editable choice property named PulserVoltages over the initial voltage source;
        /// later code swaps only the source.
        /// </summary>
        private void InitializePulserVoltages(out ChoiceProperty<double> pulserVoltagesProperty, IChoiceValue<double> pulserVoltages)
        {
            pulserVoltagesProperty = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<double>()
                .SetSourceValue(pulserVoltages)
                .SetReadOnly(false)
                .BuildResult("PulserVoltages");
            // Records this type and method name on the property as debug information.
            pulserVoltagesProperty.UpdateDebugInformation(GetType().FullName, nameof(InitializePulserVoltages));
        }

        #endregion

        #region Model

        /// <summary>
        /// Throws for an index outside the information list. It unhooks and disposes the assembly,
        /// removes it from both lists at the same index, and then renumbers the names of the
        /// remaining assemblies.
        /// </summary>
        private void RemoveModelProbeAssembly(int probeAssemblyIndex)
        {
            if (probeAssemblyIndex < 0 || probeAssemblyIndex >= ProbeAssembliesInformations.Count)
            {
                throw new ArgumentException(nameof(probeAssemblyIndex));
            }

            var probeAssemblyInformation = ProbeAssembliesInformations[probeAssemblyIndex];
            UnregisterAssembly(probeAssemblyInformation.ProbeAssembly, probeAssemblyInformation);
            DisposeProbeAssembly(probeAssemblyInformation.ProbeAssembly);

            _probeAssemblies.RemoveAt(probeAssemblyIndex);
            ProbeAssembliesInformations.RemoveAt(probeAssemblyIndex);

            UpdateProbeAssembliesNames();
        }

        /// <summary>
        /// Names are reassigned by list position, starting at 1. With assemblies on connectors A, B
        /// and C, removing B renames C from position 3 to position 2, while A stays at 1.
        /// </summary>
        private void UpdateProbeAssembliesNames()
        {
            var index = 0;
            foreach (var probeAssemblyInformation in ProbeAssembliesInformations)
            {
                var probeName = GetProbeName(index + 1, probeAssemblyInformation.ConnectorIdentifier);
                probeAssemblyInformation.ProbeAssembly.SetUserName(probeName);
                index++;
            }
        }

        private static void DisposeProbeAssemblies(IReadOnlyList<ProbeAssembly> probeAssemblies)
        {
            foreach (var probeAssembly in probeAssemblies)
            {
                DisposeProbeAssembly(probeAssembly);
            }
        }

        private static void DisposeProbeAssembly(ProbeAssembly probeAssembly)
        {
            // Null entries are skipped.
            probeAssembly?.Dispose();
        }

        #endregion

        #region Utils

        /// <summary>
        /// Looks up the transducer, and the wedge unless it is integrated, in the full probe
        /// collection. Both are set with that side's synchronisation disabled, so
        /// OnProbeAssemblyChanged ignores the resulting change events and nothing is pushed back to
        /// the business connector.
        /// </summary>
        private void SelectProbeKeys(IInternalProbe probe, bool isIntegratedWedge, ProbeKey transducerKey, ProbeKey wedgeKey, bool isPulserProbe)
        {
            using (GetDisableProbeSynchronisationWrapper(isPulserProbe))
            {
                probe.SetTransducer(_allProbes[transducerKey]);
                if (!isIntegratedWedge)
                {
                    probe.SetWedge(_allProbes[wedgeKey]);
                }
            }
        }

        /// <summary>
        /// Ensures the business connector's configured probe is the valid one. If it differs, the
        /// serial number is changed and the configured value re-read, so the returned probe is the
        /// one actually configured.
        /// </summary>
        private TProbe GetValidBusinessProbe(ConnectorIdentifier connectorIdentifier, bool isPulserProbe)
        {
            var businessConfiguredProbeValue = GetConfiguredProbeValue(connectorIdentifier, isPulserProbe);
            var validBusinessProbe = GetValidConfiguredProbe(connectorIdentifier, isPulserProbe);

            // When the side has no configured value, such as a missing receiver, the valid probe
            // is returned without touching the business connector.
            if (businessConfiguredProbeValue != null && businessConfiguredProbeValue.Value != validBusinessProbe)
            {
                ChangeBusinessProbeSerialNumber(connectorIdentifier, validBusinessProbe, isPulserProbe);
                validBusinessProbe = GetConfiguredProbeValue(connectorIdentifier, isPulserProbe).Value;
            }
            return validBusinessProbe;
        }

        /// <summary>
        /// Returns null when the business has no valid probe for that side. Otherwise it builds a
        /// ConfiguredProbe whose compatibility and configuration-type checks are bound to this
        /// connector, selects its transducer and wedge, and lets derived classes adjust unknown
        /// probes.
        /// </summary>
        private ConfiguredProbe CreateProbeFromBusinessConnector(
            ConnectorIdentifier connectorIdentifier,
            bool isPulserProbe,
            bool hasGeometry)
        {
            var businessProbe = GetValidBusinessProbe(connectorIdentifier, isPulserProbe);
            if (businessProbe == null)
            {
                return null;
            }

            var transducerKey = GetTransducerProbeKey(businessProbe);
            var wedgeKey = GetWedgeProbeKey(businessProbe);

            // The hook's flag means receiver, so the pulser flag is negated.
            IProbePositioning probePositioning = GetProbePositioning(connectorIdentifier, !isPulserProbe);

            IBoundedValue<uint> connectorPulserIndex = GetBusinessConnectorPulserIndex(BusinessConnectors[connectorIdentifier]);
            IBoundedValue<uint> connectorReceiverIndex = GetBusinessConnectorReceiverIndex(BusinessConnectors[connectorIdentifier]);
            ConnectorType connectorType = GetConnectorType(BusinessConnectors[connectorIdentifier]);

            // The identifier combines the connector type, the connector number and the side, so
            // the pulser and receiver on one connector get distinct ids.
            var probeIdentifier = new ProbeId(connectorType, (int)connectorIdentifier.Identifier, isPulserProbe);
            ConfiguredProbe modelProbe = new ConfiguredProbe(
                _allProbes,
                (pk) => IsProbeCompatible(pk, connectorIdentifier),
                connectorIdentifier,
                probePositioning,
                connectorPulserIndex,
                connectorReceiverIndex,
                businessProbe,
                probeIdentifier,
                hasGeometry,
                (type) => IsProbeConfigurationTypeSupported(connectorIdentifier, type),
                _playbackCommandManager);

            // Keys are applied after construction and inside the suppression scope, as no handler
            // is attached yet.
            SelectProbeKeys(modelProbe, IsIntegratedWedge(businessProbe), transducerKey, wedgeKey, isPulserProbe);
            UpdateUnknownProbeFromBusinessProbe(connectorIdentifier, modelProbe, businessProbe);

            return modelProbe;
        }
        /// <summary>
        /// No-op by default; derived classes override it to copy business details into unknown
        /// probes.
        /// </summary>
        protected virtual void UpdateUnknownProbeFromBusinessProbe(ConnectorIdentifier connectorIdentifier, ConfiguredProbe modelProbe, TProbe businessProbe) { }

        /// <summary>
        /// Only conventional and phased-array connectors are supported. Any other type throws
        /// NotImplementedException, which aborts a whole rebuild because this is called for each
        /// used connector.
        /// </summary>
        private ConnectorType GetConnectorType(TConnector businessConnector)
        {
            if (businessConnector is IConventionalConnector)
            {
                return ConnectorType.Conventional;
            }
            else if (businessConnector is IPhasedArrayConnector)
            {
                return ConnectorType.PhasedArray;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        private ProbeAssemblyInformation CreateProbeAssemblyInformationFromBusinessConnector(ConnectorIdentifier connectorIdentifier, int probeAssemblyIndex, ProbeAssemblySetup probeAssemblySetup)
        {
            var probeAssembly = CreateProbeAssemblyFromBusinessConnector(connectorIdentifier, probeAssemblyIndex, probeAssemblySetup);

            return CreateProbeAssemblyInformationFromBusinessConnector(probeAssembly, connectorIdentifier);
        }

        /// <summary>
        /// Walks the connectors in dictionary order and skips unused ones. For each used connector
        /// it builds an assembly and its information entry, into fresh lists the caller installs
        /// afterwards.
        /// </summary>
        private void CreateProbeAssembliesFromBusinessConnector(
            IReadOnlyDictionary<ConnectorIdentifier, TConnector> businessConnectors,
            List<ProbeAssemblySetup> probeAssembliesSetup,
            out List<ProbeAssembly> probeAssemblies,
            out List<ProbeAssemblyInformation> probeAssemblyInformations)
        {
            probeAssemblies = new List<ProbeAssembly>();
            probeAssemblyInformations = new List<ProbeAssemblyInformation>();

            // Same mosaic can be found again later with different index.
            // Just add probe assembly and store the info
            foreach (KeyValuePair<ConnectorIdentifier, TConnector> connector in businessConnectors)
            {
                if (_isConnectorUsed(connector.Value))
                {
                    // The position is counted among built assemblies only, so unused connectors
                    // leave no gaps in the numbering.
                    int probeAssemblyIndex = probeAssemblies.Count;

                    // Takes the first setup whose connector number matches. Connectors without one
                    // get the same defaults as a newly added assembly.
                    var probeAssemblySetup = probeAssembliesSetup.Find(setup => setup.ConnectorIdentifier == connector.Key.Identifier)
                        ?? new ProbeAssemblySetup() { ConnectorIdentifier = (int)connector.Key.Identifier, ProbeAssemblyHasReceiver = false, ProbeAssemblyIsCentered = false, LegCount = 0 };

                    // Create unknown probe to link serial number BEFORE business connector is configured
                    // because unknown probes know : probes are created with equipment
                    // rather than at library init
                    // and probes will be removed to equipment
                    // so unknown testmodel, conventional probes, transducers and wedges must be registered beforehand
                    if (GetConnectorType(connector.Value) == ConnectorType.Conventional)
                    {
                        // Requested only for conventional connectors; the results are discarded,
                        // as only the registration side effect described above is needed.
                        ProbeDataSources.GetEditableUnknownProbe(connector.Key.Identifier, ProbeConfigurationType.Pulser);
                        ProbeDataSources.GetEditableUnknownProbe(connector.Key.Identifier, ProbeConfigurationType.Receiver);
                        ProbeDataSources.GetEditableUnknownWedge(connector.Key.Identifier);
                    }
                    // Creating the probes may change business serial numbers through
                    // GetValidBusinessProbe, so this follows the unknown-probe registration above.
                    ProbeAssemblyInformation probeAssemblyInformation = CreateProbeAssemblyInformationFromBusinessConnector(connector.Key, probeAssemblyIndex, probeAssemblySetup);
                    probeAssemblies.Add(probeAssemblyInformation.ProbeAssembly);
                    probeAssemblyInformations.Add(probeAssemblyInformation);
                }
            }
        }

        /// <summary>
        /// The pulser is always built with geometry. The receiver has geometry only when the setup
        /// says the assembly has a receiver, and either probe is null if the business has none.
        /// </summary>
        private ProbeAssembly CreateProbeAssemblyFromBusinessConnector(ConnectorIdentifier connectorIdentifier, int probeAssemblyIndex, ProbeAssemblySetup probeAssemblySetup)
        {
            var probeAssemblyName = GetProbeName(probeAssemblyIndex + 1, connectorIdentifier);
            var pulser = CreateProbeFromBusinessConnector(connectorIdentifier, true, hasGeometry: true);
            var receiver = CreateProbeFromBusinessConnector(connectorIdentifier, false, hasGeometry: probeAssemblySetup.ProbeAssemblyHasReceiver);

            return new ProbeAssembly(probeAssemblyName, probeAssemblySetup, pulser, receiver, BusinessMechanical, Specimen);
        }

        /// <summary>
        /// Each handler captures this connector and a fixed pulser/wedge pair. They are stored so
        /// that unsubscription can remove the same delegate instances later.
        /// </summary>
        private ProbeAssemblyInformation CreateProbeAssemblyInformationFromBusinessConnector(ProbeAssembly probeAssembly, ConnectorIdentifier connectorIdentifier)
        {
            return new ProbeAssemblyInformation
            {
                ProbeAssembly = probeAssembly,
                ConnectorIdentifier = connectorIdentifier,
                OnPulserChangedHandler = () => OnProbeAssemblyChanged(connectorIdentifier, true, false),
                OnReceiverChangedHandler = () => OnProbeAssemblyChanged(connectorIdentifier, false, false),
                OnWedgePulserChangedHandler = () => OnProbeAssemblyChanged(connectorIdentifier, true, true),
                OnWedgeReceiverChangedHandler = () => OnProbeAssemblyChanged(connectorIdentifier, false, true)
            };
        }

        /// <summary>
        /// Throws ArgumentException if the two lists differ in length, then pairs the entries by
        /// index.
        /// </summary>
        private void RegisterAssemblies(IReadOnlyList<ProbeAssembly> probeAssemblies, IReadOnlyList<ProbeAssemblyInformation> probeAssemblyInformations)
        {
            if (probeAssemblies.Count != probeAssemblyInformations.Count)
            {
                throw new ArgumentException("Both list should get the same size.");
            }
            for (var i = 0; i < probeAssemblies.Count; i++)
            {
                RegisterAssembly(probeAssemblies[i], probeAssemblyInformations[i]);
            }
        }

        /// <summary>
        /// The pulser is always hooked. The receiver is hooked only when it exists and HasReceiver
        /// is true at this moment.
        /// </summary>
        private void RegisterAssembly(ProbeAssembly probeAssembly, ProbeAssemblyInformation probeAssemblyInformation)
        {
            probeAssembly.InternalPulser.ProbeChanged += probeAssemblyInformation.OnPulserChangedHandler;
            probeAssembly.InternalPulser.WedgeChanged += probeAssemblyInformation.OnWedgePulserChangedHandler;
            if (probeAssembly.InternalReceiver != null && probeAssembly.HasReceiver.Value)
            {
                probeAssembly.InternalReceiver.ProbeChanged += probeAssemblyInformation.OnReceiverChangedHandler;
                probeAssembly.InternalReceiver.WedgeChanged += probeAssemblyInformation.OnWedgeReceiverChangedHandler;
            }
        }

        private void UnregisterAssemblies(IReadOnlyList<ProbeAssembly> probeAssemblies, IReadOnlyList<ProbeAssemblyInformation> probeAssemblyInformations)
        {
            if (probeAssemblies.Count != probeAssemblyInformations.Count)
            {
                throw new ArgumentException("Both list should get the same size.");
            }
            for (var i = 0; i < probeAssemblies.Count; i++)
            {
                UnregisterAssembly(probeAssemblies[i], probeAssemblyInformations[i]);
            }
        }

        /// <summary>
        /// Mirrors RegisterAssembly, including the receiver condition, so the handlers attached
        /// there are the ones removed.
        /// </summary>
        private void UnregisterAssembly(ProbeAssembly probeAssembly, ProbeAssemblyInformation probeAssemblyInformation)
        {
            probeAssembly.InternalPulser.ProbeChanged -= probeAssemblyInformation.OnPulserChangedHandler;
            probeAssembly.InternalPulser.WedgeChanged -= probeAssemblyInformation.OnWedgePulserChangedHandler;
            if (probeAssembly.InternalReceiver != null && probeAssembly.HasReceiver.Value)
            {
                probeAssembly.InternalReceiver.ProbeChanged -= probeAssemblyInformation.OnReceiverChangedHandler;
                probeAssembly.InternalReceiver.WedgeChanged -= probeAssemblyInformation.OnWedgeReceiverChangedHandler;
            }
        }

        /// <summary>
        /// Refreshes one side of a model assembly from the business connector. It throws if the
        /// connector has no assembly, does nothing if the model has no probe on that side, and
        /// removes the whole assembly if the business probe is gone.
        /// </summary>
        private void UpdateProbeFromBusinessConnector(ConnectorIdentifier connectorIdentifier, bool isPulserProbe)
        {
            var probeAssemblyIndex = GetProbeAssemblyIndexFromConnectorIdentifier(connectorIdentifier, throwOnInvalidIndex: true);
            var businessProbe = GetValidConfiguredProbe(connectorIdentifier, isPulserProbe);

            var modelProbe = isPulserProbe ? _probeAssemblies[probeAssemblyIndex].InternalPulser : _probeAssemblies[probeAssemblyIndex].InternalReceiver;
            if (modelProbe == null)
            {
                return;
            }

            // A missing business probe on either side removes the entire model assembly, not just
            // that probe.
            if (businessProbe == null)
            {
                RemoveModelProbeAssembly(probeAssemblyIndex);
                return;
            }

            var transducerKey = GetTransducerProbeKey(businessProbe);
            var wedgeKey = GetWedgeProbeKey(businessProbe);

            SelectProbeKeys(modelProbe, IsIntegratedWedge(businessProbe), transducerKey, wedgeKey, isPulserProbe);
            // Passed false for the wedge flag, since this path reloads the whole probe from the
            // business.
            modelProbe.UpdateBusinessProbe(businessProbe, false);
        }

        /// <summary>
        /// Linear search that returns the first matching entry. It returns -1, or throws
        /// InvalidOperationException when asked, if no assembly uses the connector.
        /// </summary>
        private int GetProbeAssemblyIndexFromConnectorIdentifier(ConnectorIdentifier connectorIdentifier, bool throwOnInvalidIndex)
        {
            for (var i = 0; i < ProbeAssembliesInformations.Count; i++)
            {
                if (ProbeAssembliesInformations[i].ConnectorIdentifier == connectorIdentifier)
                {
                    return i;
                }
            }

            if (throwOnInvalidIndex)
            {
                throw new InvalidOperationException("Invalid connector index.");
            }

            return -1;
        }

        /// <summary>
        /// Compares each element with the given instance and returns -1 when it is not in the list.
        /// </summary>
        private int GetProbeAssemblyIndex(IProbeAssembly probeAssembly)
        {
            for (var i = 0; i < _probeAssemblies.Count; i++)
            {
                if (_probeAssemblies[i] == probeAssembly)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first connector, in dictionary order, that no assembly uses. If every
        /// connector is taken, it throws InvalidOperationException.
        /// </summary>
        private ConnectorIdentifier GetNextFreeConnector()
        {
            foreach (var connectorIdentifier in BusinessConnectors.Keys)
            {
                if (!ProbeAssembliesInformations.Exists((probeAssemblyInformation) => (probeAssemblyInformation.ConnectorIdentifier == connectorIdentifier)))
                {
                    return connectorIdentifier;
                }
            }
            throw new InvalidOperationException($"Cannot find free connector");
        }

        #endregion

        #region Probe Synchronisation

        /// <param name="isPulserProbe">Determine if we are handling the pulser (True) or the receiver (False)</param>
        protected ScopeWrapper GetDisableProbeSynchronisationWrapper(bool isPulserProbe)
        {
            // The two actions set and clear the flag for the chosen side, which is why callers
            // wrap this in a using block.
            if (isPulserProbe)
            {
                return new ScopeWrapper(() => { _ignoreProbePulserBusinessEvent = true; }, () => { _ignoreProbePulserBusinessEvent = false; });
            }
            else
            {
                return new ScopeWrapper(() => { _ignoreProbeReceiverBusinessEvent = true; }, () => { _ignoreProbeReceiverBusinessEvent = false; });
            }
        }

        /// <summary>
        /// Subscribes to the configured pulser value of every connector, and to its receiver value
        /// when one exists. Each delegate is stored so it can be removed later, and calling this
        /// twice without unsubscribing in between subscribes twice.
        /// </summary>
        protected void RegisterToConnectorEvents()
        {
            foreach (var connectorIdentifier in BusinessConnectors.Keys)
            {
                EventHandler pulserEventHandler = (s, e) => OnBusinessConfiguredProbeValueChanged(connectorIdentifier, true);
                var configuredPulserProbeValue = GetConfiguredProbeValue(connectorIdentifier, true);
                _connectorEventHandlers.Add(Tuple.Create(configuredPulserProbeValue, pulserEventHandler));
                configuredPulserProbeValue.ValueChanged += pulserEventHandler;

                var configuredReceiverProbeValue = GetConfiguredProbeValue(connectorIdentifier, false);
                // Receiver values may be absent, so the receiver is subscribed only when present.
                if (configuredReceiverProbeValue != null)
                {
                    EventHandler receiverEventHandler = (s, e) => OnBusinessConfiguredProbeValueChanged(connectorIdentifier, false);
                    _connectorEventHandlers.Add(Tuple.Create(configuredReceiverProbeValue, receiverEventHandler));
                    configuredReceiverProbeValue.ValueChanged += receiverEventHandler;
                }
            }
        }

        /// <summary>
        /// Removes the exact delegates stored at registration and clears the list, so a later
        /// registration starts empty.
        /// </summary>
        private void UnregisterProbeAssembliesFromConnectorEvents()
        {
            foreach (var eventHandlers in _connectorEventHandlers)
            {
                eventHandlers.Item1.ValueChanged -= eventHandlers.Item2;
            }
            _connectorEventHandlers.Clear();
        }

        /// <summary>
        /// Each side has its own flag: a pulser scope does not silence receiver events, and a
        /// receiver scope does not silence pulser events.
        /// </summary>
        private bool ShouldIgnoreBusinessEvent(bool isProbePulser)
        {
            return isProbePulser && _ignoreProbePulserBusinessEvent
                || (!isProbePulser && _ignoreProbeReceiverBusinessEvent);
        }

        /// <summary>
        /// Business-to-model direction. It is skipped while the side is suppressed, and connectors
        /// without an assembly, such as one just removed, are ignored.
        /// </summary>
        private void OnBusinessConfiguredProbeValueChanged(ConnectorIdentifier connectorIdentifier, bool isProbePulser)
        {
            if (ShouldIgnoreBusinessEvent(isProbePulser))
            {
                return;
            }

            var probeAssemblyInformation = ProbeAssembliesInformations.FirstOrDefault((p) => p.ConnectorIdentifier == connectorIdentifier);
            if (probeAssemblyInformation == null)
            {
                return;
            }

            UpdateProbeFromBusinessConnector(connectorIdentifier, isProbePulser);
        }

        /// <summary>
        /// Model-to-business direction for one probe or wedge change. It pushes the model probe
        /// into the business connector with property-changed notifications disabled, then feeds the
        /// resulting business pulser and receiver back into both model probes.
        /// </summary>
        private void OnProbeAssemblyChanged(ConnectorIdentifier connectorIdentifier, bool isPulser, bool isWedge)
        {
            if (ShouldIgnoreBusinessEvent(isPulser))
            {
                return;
            }

            // Throws if the connector has no assembly, although the handlers are attached only to
            // registered assemblies.
            var probeAssemblyIndex = GetProbeAssemblyIndexFromConnectorIdentifier(connectorIdentifier, throwOnInvalidIndex: true);
            var probeAssemblyInformation = ProbeAssembliesInformations[probeAssemblyIndex];
            var probeAssemblyProbe = isPulser ? probeAssemblyInformation.ProbeAssembly.InternalPulser : probeAssemblyInformation.ProbeAssembly.InternalReceiver;

            using (NotificationLockProvider.Instance.GetDisablePropertyChangedScope())
            {
                ConfigureProbeInBusinessConnector(probeAssemblyProbe, probeAssemblyInformation.ConnectorIdentifier, isPulser);
            }

            // Both sides are refreshed even when only one changed, and the wedge flag from the
            // event is passed along.
            var businessPulserProbe = GetConfiguredProbeValue(connectorIdentifier, true).Value;
            if (businessPulserProbe != null)
            {
                probeAssemblyInformation.ProbeAssembly.InternalPulser.UpdateBusinessProbe(businessPulserProbe, isWedge);
            }

            // The receiver value may be absent, so a null from the hook leaves the model receiver
            // untouched.
            var businessReceiverProbe = (GetConfiguredProbeValue(connectorIdentifier, false)?.Value);
            if (businessReceiverProbe != null)
            {
                probeAssemblyInformation.ProbeAssembly.InternalReceiver.UpdateBusinessProbe(businessReceiverProbe, isWedge);
            }
        }
        #endregion

        /// <summary>
        /// Applies each setup to the assembly whose connector id matches. Setups for connectors
        /// without an assembly are ignored, and no assembly is created or removed.
        /// </summary>
        internal void ApplySetup(List<ProbeAssemblySetup> probeAssembliesSetup)
        {
            foreach (ProbeAssemblySetup probeAssemblySetup in probeAssembliesSetup)
            {
                // Takes the first assembly on that connector; assemblies with no matching setup
                // keep their current setup.
                ProbeAssembly probeAssembly = _probeAssemblies.FirstOrDefault(assembly => assembly.ConnectorIdentifier.Id == probeAssemblySetup.ConnectorIdentifier);
                probeAssembly?.ApplySetup(probeAssemblySetup);
            }
        }
    }
}
