/*
 * Bridges the model's probe assemblies to business single-element connectors by implementing the
 * overrides that ConnectorBase declares for conventional probes. Construction checks its arguments
 * and creates a read-only receiver-capability property that follows the first business connector.
 * It then loads probe assemblies from the setup and registers for connector events.
 * AttachToBusiness, UpdateConnectors and DetachFromBusiness rebind or clear that property.
 * Configuring a probe builds a business ConventionalProbe from the model's transducer and wedge
 * adapters, using a builder chosen by wedge model, and sends it to the pulser or receiver side
 * inside a synchronisation-disabling scope. Unknown probes are reset to fixed default values tied
 * to the connector identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore.Conventional;
using Minoza.Model.Diagnostic;
using Minoza.Model.Probe;
using Minoza.Model.Setup;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Playback;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.UltrasoundTechnology.SingleElement
{
    internal class SingleElementConnector : ConnectorBase<IConventionalConnector, IConventionalProbe>, IInternalSingleElementConnector
    {
        /// <summary>
        /// Probe name used on a phased-array connector, where {0} is the probe index; index 2 gives
        /// "UT-2".
        /// </summary>
        internal const string ProbeUtOnPaName = "UT-{0}";
        /// <summary>
        /// Probe name used on a UT connector, built from the business pulser and receiver indices;
        /// pulser 1 and receiver 3 give "P1R3".
        /// </summary>
        internal const string ProbeUtOnUtName = "P{0}R{1}";
        /// <summary>
        /// Read-only mirror of the first business connector's CanConfigureReceiver;
        /// ConfigureProbeInBusinessConnector checks it before touching the receiver side.
        /// </summary>
        private readonly ValueProperty<bool> _canConfigureReceiver;
        /// <summary>
        /// Chooses which of the two name formats GetProbeName uses.
        /// </summary>
        private readonly bool _isOnPhasedArrayConnector;

        public SingleElementConnector(ProbeDataSources probeDataSources, IGroupRemover groupRemover, ISpecimen specimen,
            IReadOnlyDictionary<ConnectorIdentifier, IConventionalConnector> conventionalConnectors,
            Predicate<IConventionalConnector> isConnectorUsed, IMechanical businessMechanical, bool isOnPhasedArrayConnector, IChoiceValue<double> pulserVoltages, SingleElementConnectorSetup singleElementConnectorSetup, IPlaybackCommandManager playbackCommandManager)
            : base(probeDataSources, groupRemover, conventionalConnectors, isConnectorUsed, businessMechanical, pulserVoltages, specimen, playbackCommandManager)
        {
            // These checks run after the base constructor has already received the same arguments.
            if (probeDataSources == null)
            {
                throw new ArgumentNullException("probeDataSources");
            }
            if (conventionalConnectors == null)
            {
                throw new ArgumentNullException("conventionalConnectors");
            }
            // An empty map is rejected because the receiver capability is read from its first
            // connector, and FirstOrDefault on an empty map would give null.
            if (conventionalConnectors.Count == 0)
            {
                throw new ArgumentException("conventionalConnectors");
            }
            if (isConnectorUsed == null)
            {
                throw new ArgumentNullException("isConnectorUsed");
            }
            if (businessMechanical == null)
            {
                throw new ArgumentNullException("businessMechanical");
            }
            _isOnPhasedArrayConnector = isOnPhasedArrayConnector;
            // Reads BusinessConnectors from the base class, so it can only run after the base
            // constructor; the out parameter lets a helper assign the readonly field.
            InitializeCanConfigureReceiver(out _canConfigureReceiver);
            // The setup is not null-checked, so a null setup throws NullReferenceException here.
            UpdateProbeAssemblyList(singleElementConnectorSetup.ProbeAssembliesSetup);
            RegisterToConnectorEvents();
        }

        /// <summary>
        /// Rebinds the base class to the new business connectors, then points the
        /// receiver-capability property at the first of them.
        /// </summary>
        public void AttachToBusiness(IReadOnlyDictionary<ConnectorIdentifier, IConventionalConnector> businessConnectors, IChoiceValue<double> pulserVoltages)
        {
            base.AttachToBusiness(businessConnectors, pulserVoltages);
            _canConfigureReceiver.ObservableValue = BusinessConnectors.Values.FirstOrDefault().CanConfigureReceiver;
        }

        public override void DetachFromBusiness()
        {
            // Unbinds the receiver-capability property before the base detaches, which is the
            // reverse of the order in AttachToBusiness.
            _canConfigureReceiver.ObservableValue = null;
            base.DetachFromBusiness();
        }

        public void UpdateConnectors(IReadOnlyDictionary<ConnectorIdentifier, IConventionalConnector> businessConnectors, IChoiceValue<double> pulserVoltages, SingleElementConnectorSetup singleElementConnectorSetup)
        {
            base.UpdateConnectors(businessConnectors, pulserVoltages, singleElementConnectorSetup.ProbeAssembliesSetup);
            // Same rebinding as AttachToBusiness, done after the base update has received the
            // setup's probe assemblies.
            _canConfigureReceiver.ObservableValue = BusinessConnectors.Values.FirstOrDefault().CanConfigureReceiver;
        }

        /// <summary>
        /// Returns the observable probe for the requested side; the dictionary indexer throws
        /// KeyNotFoundException for an identifier that is not among the business connectors.
        /// </summary>
        protected override IObservableValue<IConventionalProbe> GetConfiguredProbeValue(ConnectorIdentifier connectorIdentifier, bool isPulserProbe)
        {
            if (isPulserProbe)
            {
                return BusinessConnectors[connectorIdentifier].ConfiguredProbePulser;
            }
            else
            {
                return BusinessConnectors[connectorIdentifier].ConfiguredProbeReceiver;
            }
        }

        /// <summary>
        /// Gives null when that side has no configured probe, and otherwise the probe after
        /// ProbeDataSources has validated it for this connector.
        /// </summary>
        protected override IConventionalProbe GetValidConfiguredProbe(ConnectorIdentifier connectorIdentifier, bool isPulserProbe)
        {
            IConventionalProbe conventionalProbe = isPulserProbe ?
                BusinessConnectors[connectorIdentifier].ConfiguredProbePulser.Value :
                BusinessConnectors[connectorIdentifier].ConfiguredProbeReceiver.Value;
            if (conventionalProbe == null)
            {
                return null;
            }
            return ProbeDataSources.GetValidConventionalProbe(conventionalProbe, connectorIdentifier);
        }

        /// <summary>
        /// Wedge fields are filled only for an integrated wedge and are left empty otherwise, so a
        /// transducer used with a separate wedge is keyed without that wedge.
        /// </summary>
        protected override ProbeKey GetTransducerProbeKey(IConventionalProbe probe)
        {
            string wedgeSerie = probe.IsIntegratedWedge ? probe.Wedge.Serie : string.Empty;
            string wedgeModel = probe.IsIntegratedWedge ? probe.Wedge.Model : string.Empty;
            string transducerSerie = GetSafeTransducerSerie(probe.Pulser);
            return new ProbeKey(ProbeKeyType.Transducer, transducerSerie, probe.Pulser.Model, probe.Pulser.UserDefinedIdentifier, wedgeSerie, wedgeModel,
                probe.ProbeConfigurationType);
        }

        /// <summary>
        /// Wedge keys always use Contact configuration and empty secondary fields, whatever the
        /// probe's own configuration type is.
        /// </summary>
        protected override ProbeKey GetWedgeProbeKey(IConventionalProbe probe)
        {
            return new ProbeKey(ProbeKeyType.Wedge, GetSafeWedgeSerie(probe.Wedge), probe.Wedge.Model, probe.Wedge.UserDefinedIdentifier,
                string.Empty, string.Empty, ProbeConfigurationType.Contact);
        }

        /// <summary>
        /// Throws instead of returning null when the mechanical model has no positioning for this
        /// connector and side.
        /// </summary>
        protected override IProbePositioning GetProbePositioning(ConnectorIdentifier connectorIdentifier, bool isReceiver)
        {
            IProbePositioning probePositioning = null;
            if (!BusinessMechanical.TryGetProbePositioning(connectorIdentifier, isReceiver, out probePositioning))
            {
                throw new InvalidOperationException("Cannot find probe positioning");
            }
            return probePositioning;
        }

        protected override bool IsIntegratedWedge(IConventionalProbe probe)
        {
            return probe.IsIntegratedWedge;
        }

        protected override void ConfigureProbeInBusinessConnector(IInternalProbe probe,
            ConnectorIdentifier connectorIdentifier, bool isPulserProbe)
        {
            // Receiver configuration is skipped without any error when the business connector
            // cannot configure a receiver; pulser configuration always goes ahead.
            if (!isPulserProbe && !_canConfigureReceiver.Value)
            {
                return;
            }

            ConventionalProbe businessProbe = GetBusinessProbe(probe, connectorIdentifier);
            ConfigureProbeInBusinessConnector(connectorIdentifier, businessProbe, isPulserProbe);
        }

        /// <summary>
        /// The business call runs inside the disposable returned by
        /// GetDisableProbeSynchronisationWrapper for this side, and that disposable is released
        /// even if the call throws.
        /// </summary>
        protected override void ConfigureProbeInBusinessConnector(ConnectorIdentifier connectorIdentifier, IConventionalProbe businessProbe, bool isPulserProbe)
        {
            using (GetDisableProbeSynchronisationWrapper(isPulserProbe))
            {
                if (isPulserProbe)
                {
                    BusinessConnectors[connectorIdentifier].ConfigureProbe(businessProbe);
                }
                else
                {
                    BusinessConnectors[connectorIdentifier].ConfigureProbeReceiver(businessProbe);
                }
            }
        }

        /// <summary>
        /// Same scope as above, but only the user-defined identifiers are sent to the business
        /// connector, not the whole probe.
        /// </summary>
        protected override void ChangeBusinessProbeSerialNumber(ConnectorIdentifier connectorIdentifier, IConventionalProbe businessProbe, bool isPulserProbe)
        {
            using (GetDisableProbeSynchronisationWrapper(isPulserProbe))
            {
                if (isPulserProbe)
                {
                    BusinessConnectors[connectorIdentifier].SetConfiguredProbePulserUserDefinedIdentifiers(businessProbe);
                }
                else
                {
                    BusinessConnectors[connectorIdentifier].SetConfiguredProbeReceiverUserDefinedIdentifiers(businessProbe);
                }
            }
        }

        /// <summary>
        /// Rejects non-conventional configuration types. An unknown probe key matches only the
        /// connector whose identifier text equals the key's user-defined identifier, so an unknown
        /// key "2" fits connector 2 only. A null connector identifier skips that check.
        /// </summary>
        protected override bool IsProbeCompatible(ProbeKey probeKey, ConnectorIdentifier connectorIdentifier)
        {
            if (!probeKey.ProbeConfigurationType.IsConventional())
            {
                return false;
            }
            if (connectorIdentifier != null &&
                probeKey.IsUnknown() &&
                connectorIdentifier.Identifier.ToString() != probeKey.UserDefinedIdentifier)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets the editable unknown probe to reflexion contact defaults, sends a dual probe
        /// built from the unknown adapters, then resets the business pulser and receiver.
        /// </summary>
        protected override void ConfigureDefaultProbe(ConnectorIdentifier connectorIdentifier, bool isPulserProbe)
        {
            IConventionalConnector conventionalConnector = BusinessConnectors[connectorIdentifier];
            ProbeAdapter inspectionProbeAdapter = ProbeDataSources.GetEditableUnknownProbe(connectorIdentifier.Identifier, ProbeConfigurationType.Contact);
            ProbeAdapter inspectionWedgeAdapter = ProbeDataSources.GetEditableUnknownWedge(connectorIdentifier.Identifier);

            ResetUnknownEditableProbeToDefault(connectorIdentifier, InspectionTechnique.Reflexion, ProbeConfigurationType.Contact);
            // Reset business connector
            IConventionalProbeBuilder dualProbeBuilder = conventionalConnector.EquipmentBuilderFactory.CreateDualProbeBuilder();
            // If either adapter is missing, the builder is never initialised and BuildResult
            // returns whatever its initial state produces.
            if (inspectionProbeAdapter != null &&
                inspectionWedgeAdapter != null)
            {
                ConventionalProbe conventionalProbe = inspectionProbeAdapter.BuildConventionalProbe();
                ConventionalProbe conventionalWedgeProbe = inspectionWedgeAdapter.BuildConventionalProbe();
                // Combines the pulser from the probe adapter with the wedge from the wedge
                // adapter.
                dualProbeBuilder.Initialize(conventionalProbe.Pulser, conventionalWedgeProbe.Wedge);
            }
            ConventionalProbe probe = dualProbeBuilder.BuildResult();
            // This overload does not check _canConfigureReceiver, so the default probe is also
            // sent to the receiver side when requested.
            ConfigureProbeInBusinessConnector(connectorIdentifier, probe, isPulserProbe);
            BusinessConnectors[connectorIdentifier].ResetPulserAndReceiver();
        }

        /// <summary>
        /// On a phased-array connector the probe index is used; otherwise the index is ignored and
        /// the business pulser and receiver indices are used.
        /// </summary>
        protected override string GetProbeName(int probeIndex, ConnectorIdentifier connectorIdentifier)
        {
            if (_isOnPhasedArrayConnector)
            {
                return string.Format(ProbeUtOnPaName, probeIndex);
            }
            IConventionalConnector conventionalConnector = BusinessConnectors[connectorIdentifier];
            return string.Format(ProbeUtOnUtName, conventionalConnector.PulserIndex.Value, conventionalConnector.ReceiverIndex.Value);
        }

        /// <summary>
        /// Ignores the connector: every conventional configuration type is accepted on every
        /// connector.
        /// </summary>
        protected override bool IsProbeConfigurationTypeSupported(ConnectorIdentifier connectorIdentifier, ProbeConfigurationType probeConfigurationType)
        {
            return probeConfigurationType.IsConventional();
        }

        /// <summary>
        /// Copies business values back only into parts that are unknown: the transducer when the
        /// pulser is unknown, and the wedge when it is separate and unknown. The as-cast skips
        /// values that are null or are not ProbeAdapter.
        /// </summary>
        protected override void UpdateUnknownProbeFromBusinessProbe(ConnectorIdentifier connectorIdentifier, ConfiguredProbe modelProbe, IConventionalProbe businessProbe)
        {
            if (businessProbe.Pulser.IsUnknown())
            {
                (modelProbe.ConfiguredTransducer.Value as ProbeAdapter)?.UpdateBuilderFromBusiness(businessProbe);
            }

            if (businessProbe.IsIntegratedWedge == false && businessProbe.Wedge.IsUnknown())
            {
                (modelProbe.ConfiguredWedge.Value as ProbeAdapter)?.UpdateBuilderFromBusiness(businessProbe);
            }
        }

        private void InitializeCanConfigureReceiver(out ValueProperty<bool> canConfigureReceiveProperty)
        {
            canConfigureReceiveProperty = new ValuePropertyBuilder<bool>().SetSourceValue(BusinessConnectors.Values.FirstOrDefault().CanConfigureReceiver).SetReadOnly(true).BuildResult();
        }

        /// <summary>
        /// Picks a builder from the wedge adapter's wedge model when the wedge is separate.
        /// "Unknown" uses a dual builder with pulser and wedge. "Contact" and "Water" use their own
        /// builders fed the whole transducer probe. Any other model, or an integrated wedge, uses
        /// the dual builder. The casts throw InvalidCastException for adapters that are not
        /// ProbeAdapter.
        /// </summary>
        private ConventionalProbe GetBusinessProbe(IProbe probe, ConnectorIdentifier connectorIdentifier)
        {
            var transducerAdapter = (ProbeAdapter)probe.ConfiguredTransducer.Value;
            var wedgeAdapter = (ProbeAdapter)probe.ConfiguredWedge.Value;
            ConventionalProbe trProbe = transducerAdapter.BuildConventionalProbe();
            ConventionalProbe wProbe = wedgeAdapter.BuildConventionalProbe();
            bool isIntegratedWedge = probe.ConfiguredTransducer.Value.IsIntegratedWedge.Value;
            IConventionalConnector conventionalConnector = BusinessConnectors[connectorIdentifier];
            ConventionalProbe finalProbe;
            if (wProbe.Wedge.Model == "Unknown" && isIntegratedWedge == false)
            {
                IConventionalProbeBuilder dualProbeBuilder = conventionalConnector.EquipmentBuilderFactory.CreateDualProbeBuilder();
                dualProbeBuilder.Reset();
                dualProbeBuilder.Initialize(trProbe.Pulser, wProbe.Wedge);
                finalProbe = dualProbeBuilder.BuildResult();
            }
            else if (wProbe.Wedge.Model == "Contact" && isIntegratedWedge == false)
            {
                IConventionalContactProbeBuilder contactProbeBuilder = conventionalConnector.EquipmentBuilderFactory.CreateContactProbeBuilder();
                contactProbeBuilder.Reset();
                contactProbeBuilder.Initialize(trProbe);
                finalProbe = contactProbeBuilder.BuildResult();
            }
            else if (wProbe.Wedge.Model == "Water" && isIntegratedWedge == false)
            {
                IConventionalWaterProbeBuilder contactProbeBuilder = conventionalConnector.EquipmentBuilderFactory.CreateWaterProbeBuilder();
                contactProbeBuilder.Reset();
                contactProbeBuilder.Initialize(trProbe);
                finalProbe = contactProbeBuilder.BuildResult();
            }
            else
            {
                IConventionalProbeBuilder dualProbeBuilder = conventionalConnector.EquipmentBuilderFactory.CreateDualProbeBuilder();
                dualProbeBuilder.Reset();
                // With an integrated wedge, the wedge comes from the transducer's own probe and
                // the wedge adapter is ignored.
                dualProbeBuilder.Initialize(trProbe.Pulser, isIntegratedWedge ? trProbe.Wedge : wProbe.Wedge);
                dualProbeBuilder.IsIntegratedWedge.Value = isIntegratedWedge;
                finalProbe = dualProbeBuilder.BuildResult();
            }
            // The transducer's configuration type replaces whatever type the chosen builder
            // produced.
            finalProbe.ProbeConfigurationType = trProbe.ProbeConfigurationType;
            return finalProbe;
        }

        /// <summary>
        /// The "Unknown" model maps to series "Default", which matches the series of the unknown
        /// probe built in ResetUnknownEditableProbeToDefault.
        /// </summary>
        private string GetSafeTransducerSerie(IConventionalTransducer transducer)
        {
            if (transducer.Model == "Unknown")
            {
                return "Default";
            }
            else
            {
                return transducer.Serie;
            }
        }

        /// <summary>
        /// The Contact, Unknown and Water models all share series "Default" in wedge keys, whatever
        /// their stored series is.
        /// </summary>
        private string GetSafeWedgeSerie(IConventionalWedge wedge)
        {
            if (wedge.Model == "Contact" || wedge.Model == "Unknown" || wedge.Model == "Water")
            {
                return "Default";
            }
            else
            {
                return wedge.Serie;
            }
        }

        protected override IBoundedValue<uint> GetBusinessConnectorPulserIndex(IConventionalConnector businessConnector)
        {
            return businessConnector.PulserIndex;
        }

        protected override IBoundedValue<uint> GetBusinessConnectorReceiverIndex(IConventionalConnector businessConnector)
        {
            return businessConnector.ReceiverIndex;
        }

        public void ApplySetup(SingleElementConnectorSetup singleElementConnectorSetup)
        {
            ApplySetup(singleElementConnectorSetup.ProbeAssembliesSetup);
        }

        public SingleElementConnectorSetup ExtractSetup()
        {
            // Produces one setup per probe assembly, in the current order of the assemblies.
            var probeAssembliesSetup = ProbeAssemblies.Select(ProbeAssembly.ExtractSetup).ToList();
            return new SingleElementConnectorSetup
            {
                ProbeAssembliesSetup = probeAssembliesSetup
            };
        }

        /// <summary>
        /// Builds a fixed unknown probe whose model and series match the placeholders used by the
        /// key helpers, with both identifiers set to the connector identifier text. It writes the
        /// probe into whichever editable unknown adapters exist.
        /// </summary>
        public void ResetUnknownEditableProbeToDefault(ConnectorIdentifier connectorIdentifier, InspectionTechnique inspectionTechnique, ProbeConfigurationType probeConfigurationType)
        {
            ConventionalProbe unknownProbe = new ConventionalProbe
            {
                Pulser = new ConventionalTransducer
                {
                    Model = "Unknown",
                    Serie = "Default",
                    UserDefinedIdentifier = connectorIdentifier.Identifier.ToString(),
                    Frequency = 5e+06,
                    RectangularElement = null,
                    RoundElement = new ConventionalRoundElement
                    {
                        Diameter = 0.006,
                        ElementX = 0.0,
                        ElementY = 0.0,
                        ElementThickness = 0.0
                    }
                },
                Wedge = new ConventionalWedge
                {
                    Model = "Unknown",
                    Serie = "Default",
                    UserDefinedIdentifier = connectorIdentifier.Identifier.ToString(),
                    Angle = 70.0,
                    Velocity = 2330.0,
                    Delay = 2.4592e-06,
                    WaveType = Minoza.BusinessCore.WaveType.Longitudinal,
                    Inset = 0.00381,
                    Offset = new ConventionalWedgeOffset
                    {
                        Primary = -0.00542,
                        Secondary = 0.0,
                        Tertiary = 0.0
                    }
                },
                ProbeConfigurationType = probeConfigurationType,
                IsIntegratedWedge = false,
            };

            // Reflexion clears the wedge angle and delay and uses the default primary offset;
            // other techniques keep the angled values set above.
            if (inspectionTechnique == InspectionTechnique.Reflexion)
            {
                unknownProbe.Wedge.Angle = 0.0;
                unknownProbe.Wedge.Delay = 0.0;
                unknownProbe.Wedge.Offset.Primary = ConventionalWedgeOffset.DefaultPrimaryOffsetInMeter;
            }

            ProbeAdapter inspectionProbeAdapter = ProbeDataSources.GetEditableUnknownProbe(connectorIdentifier.Identifier, probeConfigurationType);
            ProbeAdapter inspectionWedgeAdapter = ProbeDataSources.GetEditableUnknownWedge(connectorIdentifier.Identifier);
            if (inspectionProbeAdapter != null)
            {
                inspectionProbeAdapter.UpdateBuilderFromBusiness(unknownProbe);
            }
            if (inspectionWedgeAdapter != null)
            {
                inspectionWedgeAdapter.UpdateBuilderFromBusiness(unknownProbe);
            }
            // Runs whether or not the probe adapter was found.
            SetConfiguredTransducerToDualIfNeeded(inspectionProbeAdapter);
        }

        private void SetConfiguredTransducerToDualIfNeeded(ProbeAdapter unknownEditableProbe)
        {
            // Only the first dual assembly whose pulser transducer is not unknown is pointed at
            // the editable unknown probe.
            IProbeAssembly dualAssembly = ProbeAssemblies.FirstOrDefault(p => p.Pulser.ProbeConfiguration.Value == ProbeConfigurationType.Dual && !p.Pulser.ConfiguredTransducer.Value.ProbeKey.IsUnknown());
            if (dualAssembly != null)
            {
                dualAssembly.Pulser.ConfiguredTransducer.Value = unknownEditableProbe;
            }
        }
    }
}
