/*
 * Adapts a phased-array hardware connector layer to the model for multi-element probes. It extends
 * ConnectorBase by converting between model probes (ProbeAdapter, IProbeData) and business probes
 * (PhasedArrayProbe), building probe keys and choosing which probe configurations a connector
 * accepts. A single main connector supplies pulse safety, pulser voltage, detected equipment and
 * the adapter, while per-connector business connectors receive the configured probes. The
 * pulse-safety property follows the main connector's value between AttachToBusiness and
 * DetachFromBusiness. Probe configuration only touches the pulser side; receiver calls return null
 * or do nothing.
 */
namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Builder;
    using BaseUtil.Net.Value.Presentation;
    using BaseUtil.Net.Value.Presentation.Builder;
    using BusinessCore.PhasedArray;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Probe;
    using Setup;
    using File;
    using Playback;
    using Specimen;
    using BusinessCore.Mechanical;
    using BusinessCore.PhasedArray.Events;

    internal class MultiElementConnector : ConnectorBase<IPhasedArrayConnector, IPhasedArrayProbe>, IInternalMultiElementConnector
    {
        /// <summary>
        /// Format for generated probe names; index 3 gives "PA-3".
        /// </summary>
        private const string ProbeName = "PA-{0}";
        /// <summary>
        /// Backing value for the auto-detect observable built in InitializeProbeAutoDetect; read by
        /// its getter lambda and written by SetProbeAutoDetect.
        /// </summary>
        private bool _probeAutoDetect;

        /// <summary>
        /// Read-only presentation of the main connector's pulse safety; its source is swapped in
        /// AttachToBusiness and cleared in DetachFromBusiness.
        /// </summary>
        private readonly BaseUtil.Net.Value.Presentation.ValueProperty<bool> _pulseSafety;
        /// <summary>
        /// Read-only view whose value is pulled from the main connector each time through
        /// IsUnknownEquipmentConnectedInBusiness.
        /// </summary>
        private readonly BaseUtil.Net.Value.Presentation.ValueProperty<bool> _isUnknownEquipmentConnectedProperty;

        /// <summary>
        /// Source of pulse safety, pulser voltage, detected equipment and adapter configuration,
        /// distinct from the per-connector dictionary handled by the base class.
        /// </summary>
        private readonly IPhasedArrayConnector _phasedArrayMainConnector;
        private readonly ILocalSettings _localSettings;

        public IValueProperty<bool> PulseSafety
        {
            get
            {
                return _pulseSafety;
            }
        }

        public IValueProperty<bool> IsUnknownEquipmentConnected
        {
            get 
            { 
                return _isUnknownEquipmentConnectedProperty; 
            }
        }

        /// <summary>
        /// The base constructor receives the main connector's pulser voltage as the voltage choices
        /// shared by the connectors.
        /// </summary>
        public MultiElementConnector(ProbeDataSources probeDataSources, IGroupRemover groupRemover, ISpecimen specimen,
            IPhasedArrayConnector phasedArrayMainConnector, IReadOnlyDictionary<ConnectorIdentifier, IPhasedArrayConnector> phasedArrayConnectors,
            Predicate<IPhasedArrayConnector> isConnectorUsed, IMechanical businessMechanical, MultiElementConnectorSetup multiElementConnectorSetup, 
            ILocalSettings localSettings, IPlaybackCommandManager playbackCommandManager)
            : base(probeDataSources, groupRemover, phasedArrayConnectors, isConnectorUsed, businessMechanical,
                   phasedArrayMainConnector.PulserVoltage, specimen, playbackCommandManager)
        {
            if (probeDataSources == null)
            {
                throw new ArgumentNullException("probeDataSources");
            }

            if (phasedArrayMainConnector == null)
            {
                throw new ArgumentNullException("phasedArrayMainConnector");
            }

            if (phasedArrayConnectors == null)
            {
                throw new ArgumentNullException("phasedArrayConnectors");
            }
            // An empty dictionary is rejected with ArgumentException, separately from the null
            // case.
            if (phasedArrayConnectors.Count == 0)
            {
                throw new ArgumentException("phasedArrayConnectors");
            }
            if (isConnectorUsed == null)
            {
                throw new ArgumentNullException("isConnectorUsed");
            }
            if (businessMechanical == null)
            {
                throw new ArgumentNullException("businessMechanical");
            }
            if (localSettings == null)
            {
                throw new ArgumentNullException("localSettings");
            }

            // Both fields are assigned before the initializers below, because they read
            // _phasedArrayMainConnector.PulseSafety and query the main connector for equipment.
            _phasedArrayMainConnector = phasedArrayMainConnector;
            _localSettings = localSettings;

            InitializePulseSafety(out _pulseSafety);
            InitializeIsUnknownEquipmentConnected(out _isUnknownEquipmentConnectedProperty);

            // Probe assemblies are built from the setup before connector events are registered.
            UpdateProbeAssemblyList(multiElementConnectorSetup.ProbeAssembliesSetup);
            RegisterToConnectorEvents();
        }

        /// <summary>
        /// Rebinds pulse safety to the main connector's current value before the base attach runs
        /// with the same main connector's pulser voltage.
        /// </summary>
        public void AttachToBusiness(IReadOnlyDictionary<ConnectorIdentifier, IPhasedArrayConnector> businessConnectors)
        {
            _pulseSafety.ObservableValue = _phasedArrayMainConnector.PulseSafety;

            AttachToBusiness(businessConnectors, _phasedArrayMainConnector.PulserVoltage);
        }

        public override void DetachFromBusiness()
        {
            // The pulse-safety source is cleared before the base class detaches.
            _pulseSafety.ObservableValue = null;
            base.DetachFromBusiness();
        }

        /// <summary>
        /// Asks the main connector for its equipment and converts it to model types: the probe
        /// becomes IProbeData through the valid-probe lookup (null when no probe), and the adapter
        /// is wrapped, or null. The return value and the unknown-equipment flag pass through
        /// unchanged.
        /// </summary>
        public bool TryGetConnectedEquipment(out IProbeData probeData, out IPhasedArrayAdapterInformation adapter, out bool isUnknownEquipmentConnected)
        {
            IPhasedArrayProbe businessProbe;
            Minoza.BusinessCore.PhasedArray.IPhasedArrayAdapterInformation businessAdapter;

            bool isEquipementConnected = _phasedArrayMainConnector.TryGetConnectedEquipment(out businessProbe, out businessAdapter, out isUnknownEquipmentConnected);

            probeData = GetValidProbeData(businessProbe);
            adapter = (businessAdapter == null ? null : new PhasedArrayAdapterInformation(businessAdapter));

            return isEquipementConnected;
        }

        /// <summary>
        /// Getter for the IsUnknownEquipmentConnected observable; only the out flag is used and the
        /// return value of the query is ignored.
        /// </summary>
        private bool IsUnknownEquipmentConnectedInBusiness()
        {
            IPhasedArrayProbe businessProbe;
            Minoza.BusinessCore.PhasedArray.IPhasedArrayAdapterInformation businessAdapter;
            bool isUnknownEquipmentConnected;

            _phasedArrayMainConnector.TryGetConnectedEquipment(out businessProbe, out businessAdapter, out isUnknownEquipmentConnected);

            return isUnknownEquipmentConnected;
        }

        public void ConfigureAdapter(IPhasedArrayAdapterInformation adapter)
        {
            ConfigureModelAdapter(adapter);
        }

        /// <summary>
        /// Disconnecting does not clear the adapter; it configures the universal adapter through
        /// the same path as ConfigureAdapter.
        /// </summary>
        public void DisconnectAdapter()
        {
            var adapter = PhasedArrayAdapterInformation.CreateUniversalAdapterInformation();
            ConfigureModelAdapter(adapter);
        }

        private void ConfigureModelAdapter(IPhasedArrayAdapterInformation modelAdapter)
        {
            // Only the adapter Model is copied into the business adapter; no other field of the
            // model adapter reaches the main connector.
            BusinessCore.PhasedArray.PhasedArrayAdapterInformation businessAdapter = new BusinessCore.PhasedArray.PhasedArrayAdapterInformation()
            {
                Model = modelAdapter.Model
            };

            _phasedArrayMainConnector.ConfigureAdapter(businessAdapter);
        }

        /// <summary>
        /// Unwraps the probe assemblies setup and hands it to the base UpdateConnectors.
        /// </summary>
        public void UpdateConnectors(IReadOnlyDictionary<ConnectorIdentifier, IPhasedArrayConnector> businessConnectors, IChoiceValue<double> pulserVoltages, MultiElementConnectorSetup multiElementConnectorSetup)
        {
            UpdateConnectors(businessConnectors, pulserVoltages, multiElementConnectorSetup.ProbeAssembliesSetup);
        }

        #region ConnectorBase Template Methods

        /// <summary>
        /// Only the pulser side has a configured probe on a phased-array connector, so receiver
        /// requests yield null.
        /// </summary>
        protected override IObservableValue<IPhasedArrayProbe> GetConfiguredProbeValue(ConnectorIdentifier connectorIdentifier, bool isPulserProbe)
        {
            if (!isPulserProbe)
            {
                return null;
            }

            return BusinessConnectors[connectorIdentifier].ConfiguredProbe;
        }

        /// <summary>
        /// The pulser probe is passed through ProbeDataSources.GetValidPhasedArrayProbe before
        /// being returned; receiver requests yield null.
        /// </summary>
        protected override IPhasedArrayProbe GetValidConfiguredProbe(ConnectorIdentifier connectorIdentifier, bool isPulserProbe)
        {
            if (!isPulserProbe)
            {
                return null;
            }

            return GetValidConfiguredProbe(BusinessConnectors[connectorIdentifier].ConfiguredProbe.Value);
        }

        /// <summary>
        /// The integrated-wedge serie and model are filled only for integrated-wedge probes and are
        /// empty strings otherwise, so a separate wedge never changes the transducer key.
        /// </summary>
        protected override ProbeKey GetTransducerProbeKey(IPhasedArrayProbe probe)
        {
            string transducerIntegratedWedgeSerial = probe.IsIntegratedWedge ? GetSafeWedgeSerie(probe) : string.Empty;
            string transducerIntegratedWedgeModel = probe.IsIntegratedWedge ? GetSafeWedgeModel(probe) : string.Empty;

            return new ProbeKey(ProbeKeyType.Transducer, GetSafeTransducerSerie(probe.Pulser), probe.Pulser.Model, probe.Pulser.UserDefinedIdentifier,
                transducerIntegratedWedgeSerial, transducerIntegratedWedgeModel, probe.Pulser.ProbeConfigurationType);
        }

        /// <summary>
        /// When the probe has no single wedge, the user identifier comes from its dual wedge; serie
        /// and model go through the same safe helpers either way, and the integrated-wedge fields
        /// are always empty.
        /// </summary>
        protected override ProbeKey GetWedgeProbeKey(IPhasedArrayProbe probe)
        {
            if (probe.Wedge == null)
            {
                return new ProbeKey(ProbeKeyType.Wedge, GetSafeWedgeSerie(probe), GetSafeWedgeModel(probe),
                    probe.DualWedge.UserDefinedIdentifier, "", "", probe.ProbeConfigurationType);                
            }

            return new ProbeKey(ProbeKeyType.Wedge, GetSafeWedgeSerie(probe), GetSafeWedgeModel(probe),
                probe.Wedge.UserDefinedIdentifier, "", "", probe.ProbeConfigurationType);
        }

        /// <summary>
        /// A missing positioning for the connector and side is treated as an error and throws
        /// InvalidOperationException.
        /// </summary>
        protected override IProbePositioning GetProbePositioning(ConnectorIdentifier connectorIdentifier, bool isReceiver)
        {
            IProbePositioning businessProbePositioning = null;
            if (!BusinessMechanical.TryGetProbePositioning(connectorIdentifier, isReceiver, out businessProbePositioning))
            {
                throw new InvalidOperationException("Cannot find probe positioning");
            }

            return businessProbePositioning;
        }

        protected override bool IsIntegratedWedge(IPhasedArrayProbe probe)
        {
            return probe.IsIntegratedWedge;
        }

        /// <summary>
        /// Converts the model probe into a business probe for this connector, then delegates to the
        /// overload below.
        /// </summary>
        protected override void ConfigureProbeInBusinessConnector(IInternalProbe probe, ConnectorIdentifier connectorIdentifier, bool isPulserProbe)
        {
            PhasedArrayProbe businessProbe = GetBusinessProbe(probe, connectorIdentifier);
            ConfigureProbeInBusinessConnector(connectorIdentifier, businessProbe, isPulserProbe);
        }

        protected override void ConfigureProbeInBusinessConnector(ConnectorIdentifier connectorIdentifier, IPhasedArrayProbe businessProbe, bool isPulserProbe)
        {
            // The wrapper is created for both sides and disposed on exit, including the early
            // return after removing a probe.
            using (var disableProbeSynchronisation = GetDisableProbeSynchronisationWrapper(isPulserProbe))
            {
                if (isPulserProbe)
                {
                    // A null business probe removes the probe from the connector instead of
                    // configuring one.
                    if (businessProbe == null)
                    {
                        BusinessConnectors[connectorIdentifier].RemoveProbe();
                        return;
                    }

                    BusinessConnectors[connectorIdentifier].ConfigureProbe(businessProbe);
                }
            }
        }

        /// <summary>
        /// Only the user-defined identifiers are pushed to the connector, and only for the pulser
        /// side, inside the same disposable wrapper as probe configuration.
        /// </summary>
        protected override void ChangeBusinessProbeSerialNumber(ConnectorIdentifier connectorIdentifier, IPhasedArrayProbe businessProbe, bool isPulserProbe)
        {           
            using (var disableProbeSynchronisation = GetDisableProbeSynchronisationWrapper(isPulserProbe))
            {
                if (isPulserProbe)
                {
                    BusinessConnectors[connectorIdentifier].SetConfiguredProbeUserDefinedIdentifiers(businessProbe);
                }
            }
        }

        /// <summary>
        /// The connector identifier is not consulted; any key whose configuration type is phased
        /// array is accepted.
        /// </summary>
        protected override bool IsProbeCompatible(ProbeKey probeKey, ConnectorIdentifier connectorIdentifier)
        {
            return probeKey.ProbeConfigurationType.IsPhasedArray();
        }

        /// <summary>
        /// Builds a TRLFocused probe from the connector's own builder factory, configures it, and
        /// only afterwards resets the element offset.
        /// </summary>
        protected override void ConfigureDefaultProbe(ConnectorIdentifier connectorIdentifier, bool isPulserProbe)
        {
            var defaultPulserProbeBuilder = BusinessConnectors[connectorIdentifier].EquipmentBuilderFactory.CreateProbeBuilder(ProbeConfigurationType.TRLFocused);

            PhasedArrayProbe defaultBusinessProbe = defaultPulserProbeBuilder.BuildResult();
            ConfigureProbeInBusinessConnector(connectorIdentifier, defaultBusinessProbe, isPulserProbe);

            BusinessConnectors[connectorIdentifier].ResetElementOffset();
        }

        /// <summary>
        /// The connector identifier is ignored, so identical indices on different connectors yield
        /// the same name.
        /// </summary>
        protected override string GetProbeName(int probeIndex, ConnectorIdentifier connectorIdentifier)
        {
            return String.Format(MultiElementConnector.ProbeName, probeIndex);
        }

        /// <remarks>
        /// In case of axial specimen, some configurations are excluded because of the low aperture (up to 14 elements per pattern) on PA probes.
        /// It is not enough to focus beams inside a billet for 8mm bore size for instance.
        /// </remarks>
        protected override bool IsProbeConfigurationTypeSupported(ConnectorIdentifier connectorIdentifier, ProbeConfigurationType probeConfigurationType)
        {
            // Unknown connectors are rejected first, so the dictionary lookup at the end cannot
            // miss.
            if (!BusinessConnectors.ContainsKey(connectorIdentifier))
            {
                return false;
            }

            // On an axial specimen the axial exclusion list applies before the connector's own
            // list; HalfSkipFocused is rejected there even if the connector supports it.
            if (Specimen.IsAxial() && !IsProbeConfigurationSupportedInAxial(probeConfigurationType))
            {
                return false;
            }

            return BusinessConnectors[connectorIdentifier].SupportedProbeConfigurationTypes.Contains(probeConfigurationType);
        }

        /// <summary>
        /// HalfSkip configurations are not supported in axial. They are not useful because of low aperture in small tube
        /// </summary>
        private static bool IsProbeConfigurationSupportedInAxial(ProbeConfigurationType probeConfigurationType)
        {
            return probeConfigurationType != ProbeConfigurationType.HalfSkipFocused
                && probeConfigurationType != ProbeConfigurationType.HalfSkipUnfocused;
        }

        #endregion

        /// <summary>
        /// The pulse-safety property is sourced from the main connector at construction and is
        /// read-only for consumers.
        /// </summary>
        private void InitializePulseSafety(out BaseUtil.Net.Value.Presentation.ValueProperty<bool> pulseSafety)
        {
            pulseSafety = new BaseUtil.Net.Value.Presentation.Builder.ValuePropertyBuilder<bool>("InitializePulseSafety")
                                                                  .SetSourceValue(_phasedArrayMainConnector.PulseSafety)
                                                                  .SetReadOnly(true)
                                                                  .BuildResult();
        }

        /// <summary>
        /// Seeds _probeAutoDetect and builds a writable observable whose getter reads that field
        /// and whose setter is SetProbeAutoDetect, wrapped in a writable presentation property.
        /// </summary>
        private void InitializeProbeAutoDetect(out BaseUtil.Net.Value.Presentation.ValueProperty<bool> probeAutoDetectProperty,
            out BaseUtil.Net.Value.ObservableValue<bool> probeAutoDetectValue, bool initialValue)
        {
            _probeAutoDetect = initialValue;

            probeAutoDetectValue = new BaseUtil.Net.Value.Builder.ObservableValueBuilder<bool>("InitializeProbeAutoDetect")
                                                                        .SetValue(() => _probeAutoDetect, SetProbeAutoDetect)
                                                                        .SetReadOnly(false)
                                                                        .SetUnitType(UnitType.None)
                                                                        .BuildResult();

            probeAutoDetectProperty = new BaseUtil.Net.Value.Presentation.Builder.ValuePropertyBuilder<bool>("InitializeProbeAutoDetect")
                                                                        .SetSourceValue(probeAutoDetectValue)
                                                                        .SetReadOnly(false)
                                                                        .BuildResult();
        }

        private void InitializeIsUnknownEquipmentConnected(out BaseUtil.Net.Value.Presentation.ValueProperty<bool> isUnknownEquipmentConnectedProperty)
        {
            // Built with a pull getter and read-only, so its value reflects whatever the main
            // connector reports when it is read.
            ObservableValue<bool> isUnknownEquipmentConnected = new BaseUtil.Net.Value.Builder.ObservableValueBuilder<bool>("InitializeIsUnknownEquipmentConnected")
                                                                                 .SetValue(IsUnknownEquipmentConnectedInBusiness, false)
                                                                                 .SetReadOnly(true)
                                                                                 .SetUnitType(UnitType.None)
                                                                                 .BuildResult();

            isUnknownEquipmentConnectedProperty = new BaseUtil.Net.Value.Presentation.Builder.ValuePropertyBuilder<bool>("InitializeIsUnknownEquipmentConnected")
                                                                        .SetSourceValue(isUnknownEquipmentConnected)
                                                                        .SetReadOnly(false)
                                                                        .BuildResult();
        }

        /// <summary>
        /// Stores the flag, persists it to local settings, then applies it to the configured
        /// transducers.
        /// </summary>
        private void SetProbeAutoDetect(bool probeAutoDetect)
        {
            _probeAutoDetect = probeAutoDetect;
            _localSettings.ProbeAutoDetect = probeAutoDetect;
            _localSettings.Save();

            UpdateConfiguredProbeAvailability();
        }

        private void UpdateConfiguredProbeAvailability()
        {
            // Availability is the inverse of auto-detect: with auto-detect true, isAvailable is
            // false and each pulser transducer becomes read-only.
            UpdateConfiguredProbeAvailability(!_probeAutoDetect);
        }

        private void UpdateConfiguredProbeAvailability(bool isAvailable)
        {
            // Applies only to the pulser of each probe assembly; receivers are not changed.
            foreach (var probeAssemblyInformation in ProbeAssembliesInformations)
            {
                probeAssemblyInformation.ProbeAssembly.InternalPulser.UpdateTransducerReadonly(!isAvailable);
            }
        }

        private IPhasedArrayProbe GetValidConfiguredProbe(IPhasedArrayProbe businessProbe)
        {
            return ProbeDataSources.GetValidPhasedArrayProbe(businessProbe);
        }

        /// <summary>
        /// Null gives null; otherwise the probe is first normalized to a valid phased-array probe,
        /// and its key is looked up in AllProbes.
        /// </summary>
        private IProbeData GetValidProbeData(IPhasedArrayProbe businessProbe)
        {
            if (businessProbe == null)
            {
                return null;
            }

            var key = ProbeKeyExtractor.CreateProbeKey(GetValidConfiguredProbe(businessProbe));
            return ProbeDataSources.AllProbes[key];
        }

        /// <summary>
        /// Combines the configured transducer and wedge into one business probe with the
        /// connector's builder factory; both configured values must be ProbeAdapter instances or
        /// the casts throw.
        /// </summary>
        private PhasedArrayProbe GetBusinessProbe(IProbe probe, ConnectorIdentifier connectorIdentifier)
        {
            ProbeAdapter transducer = (ProbeAdapter)probe.ConfiguredTransducer.Value;
            ProbeAdapter wedge = (ProbeAdapter)probe.ConfiguredWedge.Value;

            PhasedArrayProbe businessTransducer = transducer.BuildPhasedArrayProbe();
            PhasedArrayProbe businessWedge = wedge.BuildPhasedArrayProbe();

            bool isIntegratedWedge = probe.ConfiguredTransducer.Value.IsIntegratedWedge.Value;

            // A probe without a single wedge takes the model name from its dual wedge.
            string wedgeModel = businessWedge.Wedge != null ? businessWedge.Wedge.Model : businessWedge.DualWedge.Model;

            IPhasedArrayConnector businessConnector = BusinessConnectors[connectorIdentifier];
            PhasedArrayProbe businessProbeResult;
            // The placeholder wedges "Unknown", "Contact" and "Water" are handled only when the
            // wedge is not integrated; each builds the probe from the transducer alone with a
            // matching builder.
            if (wedgeModel == "Unknown" && !isIntegratedWedge)
            {
                var builder = businessConnector.EquipmentBuilderFactory.CreateProbeBuilder(probe.ProbeConfiguration.Value);
                builder.Reset();
                builder.Initialize(businessTransducer);
                businessProbeResult = builder.BuildResult();
            }
            else if (wedgeModel == "Contact" && !isIntegratedWedge)
            {
                var builder = businessConnector.EquipmentBuilderFactory.CreateContactProbeBuilder();
                builder.Reset();
                builder.Initialize(businessTransducer);
                businessProbeResult = builder.BuildResult();
            }
            else if (wedgeModel == "Water" && !isIntegratedWedge)
            {
                var builder = businessConnector.EquipmentBuilderFactory.CreateWaterProbeBuilder();
                builder.Reset();
                builder.Initialize(businessTransducer);
                businessProbeResult = builder.BuildResult();
            }
            else
            {
                // Real wedges, and any integrated wedge, go through the configuration-specific
                // builder, initialized with pulser plus either the single wedge or receiver and
                // dual wedge.
                var builder = businessConnector.EquipmentBuilderFactory.CreateProbeBuilder(probe.ProbeConfiguration.Value);
                builder.Reset();

                // An integrated wedge is taken from the transducer itself; otherwise the
                // separately configured wedge is used.
                if (isIntegratedWedge)
                {
                    if (businessTransducer.DualWedge != null)
                    {
                        builder.Initialize(businessTransducer.Pulser, businessTransducer.Receiver, businessTransducer.DualWedge);
                    }
                    else
                    {
                        builder.Initialize(businessTransducer.Pulser, businessTransducer.Wedge);
                    }
                }
                else
                {
                    if (businessWedge.DualWedge != null)
                    {
                        builder.Initialize(businessTransducer.Pulser, businessTransducer.Receiver, businessWedge.DualWedge);
                    }
                    else
                    {
                        builder.Initialize(businessTransducer.Pulser, businessWedge.Wedge);
                    }
                }

                builder.IsIntegratedWedge.Value = isIntegratedWedge;
                // Orientation follows whichever object supplied the wedge: the transducer when
                // integrated, the wedge otherwise.
                builder.Orientation.Value = isIntegratedWedge ? businessTransducer.Orientation : businessWedge.Orientation;
                builder.Type.Value = businessTransducer.ProbeType;

                businessProbeResult = builder.BuildResult();
            }

            // Every branch ends with the transducer's probe type, including the contact, water and
            // unknown builders that do not set it.
            businessProbeResult.ProbeType = businessTransducer.ProbeType;

            return businessProbeResult;
        }

        /// <summary>
        /// An "Unknown" transducer model maps to serie "Default", so all unknown transducers share
        /// one key serie.
        /// </summary>
        private static string GetSafeTransducerSerie(IPhasedArrayTransducer transducer)
        {
            if (transducer.Model == "Unknown")
            {
                return "Default";
            }
            return transducer.Serie;
        }

        /// <summary>
        /// A dual wedge returns its own serie; the single-wedge placeholders "Contact", "Unknown"
        /// and "Water" map to "Default", and real wedges keep their serie.
        /// </summary>
        private static string GetSafeWedgeSerie(IPhasedArrayProbe probe)
        {
            if (probe.DualWedge != null)
            {
                return probe.DualWedge.Serie;
            }

            if (probe.Wedge.Model == "Contact" || probe.Wedge.Model == "Unknown" || probe.Wedge.Model == "Water")
            {
                return "Default";
            }

            return probe.Wedge.Serie;
        }

        private static string GetSafeWedgeModel(IPhasedArrayProbe probe)
        {
            if (probe.DualWedge != null)
            {
                return probe.DualWedge.Model;
            }

            return probe.Wedge.Model;
        }

        /// <summary>
        /// The pulser index of a connector is its ElementOffset; the receiver index below uses
        /// ReceiverElementOffset.
        /// </summary>
        protected override IBoundedValue<uint> GetBusinessConnectorPulserIndex(IPhasedArrayConnector businessConnector)
        {
            return businessConnector.ElementOffset;
        }

        protected override IBoundedValue<uint> GetBusinessConnectorReceiverIndex(IPhasedArrayConnector businessConnector)
        {
            return businessConnector.ReceiverElementOffset;
        }

        /// <summary>
        /// Resolves probe data for a connected probe: the full transducer key in the user source
        /// first, then the factory source with the user identifier removed from the key.
        /// </summary>
        private void RaiseProbeConnectedEvent(IPhasedArrayProbe probe)
        {
            IProbeData probeData = null;

            if (probe != null)
            {
                var key = GetTransducerProbeKey(probe);

                ProbeDataSources.UserSource.TryGetValue(key, out probeData);

                if (probeData == null)
                {
                    string userDefinedIdentifier = key.UserDefinedIdentifier;
                    if (!String.IsNullOrEmpty(userDefinedIdentifier))
                    {
                        // Factory entries carry no user identifier, so the key is rebuilt with an
                        // empty one before the factory lookup.
                        key = new ProbeKey(key.ProbeKeyType, key.Serie, key.Model, "",
                            key.IntegratedWedgeSerie, key.IntegratedWedgeModel, key.ProbeConfigurationType);
                    }

                    // A factory match on a probe that had a user identifier is turned into an
                    // editable adapter carrying that identifier, and probeData is reset so the
                    // rebuilt probe is resolved below.
                    if (ProbeDataSources.FactorySource.TryGetValue(key, out probeData) && !String.IsNullOrEmpty(userDefinedIdentifier))
                    {                        
                        var adapter = ProbeDataSources.ProbeFactory.CreateEditable(probeData) as ProbeAdapter;
                        if (adapter != null)
                        {
                            adapter.UserDefinedIdentifier.Value = userDefinedIdentifier;
                            probe = adapter.BuildPhasedArrayProbe();
                        }

                        probeData = null;
                    }
                }
            }

            // Reached when no user entry matched, or after the factory rebuild; a factory match
            // for a probe without an identifier is kept as found.
            if (probeData == null)
            {
                probeData = GetValidProbeData(probe);
            }
        }

        private void OnProbeConnected(object sender, PhasedArrayConnectorProbeEventArgs eventArgs)
        {
            RaiseProbeConnectedEvent(eventArgs.Probe);
        }

        #region IInternalMultiElementConnector Members

        /// <summary>
        /// Applies only the probe assemblies part of the setup through the base class.
        /// </summary>
        public void ApplySetup(MultiElementConnectorSetup multiElementConnectorSetup)
        {
            base.ApplySetup(multiElementConnectorSetup.ProbeAssembliesSetup);
        }

        #endregion

        #region IExtractableSetup<MultiElementConnectorSetup> Members

        public MultiElementConnectorSetup ExtractSetup()
        {
            // Captures one setup per probe assembly, in the order of ProbeAssemblies.
            var probeAssembliesSetup = ProbeAssemblies.Select(ProbeAssembly.ExtractSetup).ToList();
            return new MultiElementConnectorSetup
            {
                ProbeAssembliesSetup = probeAssembliesSetup
            };

        }

        #endregion

        /// <summary>
        /// The pulser of each probe assembly is always updated; the receiver only when the assembly
        /// has one.
        /// </summary>
        public void SetDualLinearCorrosionAvailabilitForCurrentGroup(bool isAvailable)
        {
            foreach (var probeAssemblyInformation in ProbeAssembliesInformations)
            {
                probeAssemblyInformation.ProbeAssembly.InternalPulser.SetDualLinearCorrosionAvailabilityForCurrentGroup(isAvailable);
                probeAssemblyInformation.ProbeAssembly.InternalReceiver?.SetDualLinearCorrosionAvailabilityForCurrentGroup(isAvailable);
            }
        }
    }
}
