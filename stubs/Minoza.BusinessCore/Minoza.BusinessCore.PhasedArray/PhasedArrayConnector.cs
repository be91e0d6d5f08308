// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.ProbeWedge;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// A phased array connector: it keeps the probe and adapter configured on it; no instrument detects equipment.
    /// </summary>
    public sealed class PhasedArrayConnector : IPhasedArrayConnector
    {
        private const double DefaultVoltage = 80.0;
        private readonly ObservableValue<IPhasedArrayProbe> _configuredProbe;
        private readonly ObservableValue<PhasedArrayAdapter> _configuredAdapter;
        private readonly ChoiceValue<double> _pulserVoltage = EquipmentValues.Choice(DefaultVoltage, nameof(PulserVoltage), 40.0, DefaultVoltage, 115.0);
        private readonly ObservableValue<bool> _pulseSafety = EquipmentValues.Observable(false, nameof(PulseSafety));
        private readonly BoundedValue<uint> _elementOffset;
        private readonly BoundedValue<uint> _receiverElementOffset;
        private readonly Dictionary<ConnectorIdentifier, IConventionalConnector> _conventionalConnectors = new Dictionary<ConnectorIdentifier, IConventionalConnector>();
        private readonly Dictionary<ConnectorIdentifier, IPhasedArrayConnector> _phasedArrayConnectors = new Dictionary<ConnectorIdentifier, IPhasedArrayConnector>();

        /// <summary>
        /// Creates a connector of the given number of elements.
        /// </summary>
        public PhasedArrayConnector(ConnectorIdentifier identifier, uint elementQuantity)
        {
            Identifier = identifier;
            _phasedArrayConnectors.Add(identifier, this);
            _elementOffset = EquipmentValues.Bounded(0u, 0u, elementQuantity - 1, UnitType.None, nameof(ElementOffset));
            _receiverElementOffset = EquipmentValues.Bounded(0u, 0u, elementQuantity - 1, UnitType.None, nameof(ReceiverElementOffset));
            SupportedProbeConfigurationTypes = Enum.GetValues(typeof(ProbeConfigurationType)).Cast<ProbeConfigurationType>().ToList();
            _configuredProbe = EquipmentValues.Observable<IPhasedArrayProbe>(EquipmentBuilderFactory.CreateProbeBuilder(default(ProbeConfigurationType)).BuildResult(), nameof(ConfiguredProbe));
            _configuredAdapter = EquipmentValues.Observable(CreateAdapter(new PhasedArrayAdapterInformation { Model = "Unknown" }), nameof(ConfiguredAdapter));
        }

        /// <summary>
        /// Identifier of the connector.
        /// </summary>
        public ConnectorIdentifier Identifier { get; }

        /// <summary>
        /// Builders of the probes this connector takes.
        /// </summary>
        public IPhasedArrayEquipmentBuilderFactory EquipmentBuilderFactory { get; } = new PhasedArrayEquipmentBuilderFactory();

        /// <summary>
        /// The probe configured on the connector, or null.
        /// </summary>
        public IObservableValue<IPhasedArrayProbe> ConfiguredProbe => _configuredProbe;

        /// <summary>
        /// The adapter configured on the connector.
        /// </summary>
        public IObservableValue<PhasedArrayAdapter> ConfiguredAdapter => _configuredAdapter;

        /// <summary>
        /// Probe configurations the connector supports: all of them.
        /// </summary>
        public IReadOnlyList<ProbeConfigurationType> SupportedProbeConfigurationTypes { get; }

        /// <summary>
        /// Pulser voltage, in volts.
        /// </summary>
        public IChoiceValue<double> PulserVoltage => _pulserVoltage;

        /// <summary>
        /// Whether the pulser runs at its safe (reduced) voltage.
        /// </summary>
        public IObservableValue<bool> PulseSafety => _pulseSafety;

        /// <summary>
        /// First element used by the pulser.
        /// </summary>
        public IBoundedValue<uint> ElementOffset => _elementOffset;

        /// <summary>
        /// First element used by the receiver.
        /// </summary>
        public IBoundedValue<uint> ReceiverElementOffset => _receiverElementOffset;

        /// <summary>
        /// Configures a copy of a probe on the connector.
        /// </summary>
        public void ConfigureProbe(IPhasedArrayProbe probe)
        {
            _configuredProbe.SetValue(probe == null ? null : new PhasedArrayProbe(probe));
        }

        /// <summary>
        /// Removes the configured probe.
        /// </summary>
        public void RemoveProbe()
        {
            _configuredProbe.SetValue(null);
        }

        /// <summary>
        /// Gives the configured probe the user defined identifiers of another.
        /// </summary>
        public void SetConfiguredProbeUserDefinedIdentifiers(IPhasedArrayProbe probe)
        {
            if (!(_configuredProbe.Value is IPhasedArrayProbe configured) || probe == null)
            {
                return;
            }

            var renamed = new PhasedArrayProbe(configured);
            if (renamed.Pulser != null && probe.Pulser != null)
            {
                renamed.Pulser.UserDefinedIdentifier = probe.Pulser.UserDefinedIdentifier;
            }

            if (renamed.Receiver != null && probe.Receiver != null && !ReferenceEquals(renamed.Receiver, renamed.Pulser))
            {
                renamed.Receiver.UserDefinedIdentifier = probe.Receiver.UserDefinedIdentifier;
            }

            if (renamed.Wedge != null && probe.Wedge != null)
            {
                renamed.Wedge.UserDefinedIdentifier = probe.Wedge.UserDefinedIdentifier;
            }

            if (renamed.DualWedge != null && probe.DualWedge != null)
            {
                renamed.DualWedge.UserDefinedIdentifier = probe.DualWedge.UserDefinedIdentifier;
            }

            _configuredProbe.SetValue(renamed);
        }

        /// <summary>
        /// Configures the adapter plugged on the connector: it gives this connector and the conventional connectors.
        /// </summary>
        public void ConfigureAdapter(IPhasedArrayAdapterInformation adapter)
        {
            _configuredAdapter.SetValue(CreateAdapter(adapter));
        }

        /// <summary>
        /// Puts the element offsets back to the first element.
        /// </summary>
        public void ResetElementOffset()
        {
            _elementOffset.SetValue(0u);
            _receiverElementOffset.SetValue(0u);
        }

        /// <summary>
        /// Puts the pulser voltage back to its default.
        /// </summary>
        public void FallBackToDefaultVoltage()
        {
            _pulserVoltage.SetValue(DefaultVoltage);
        }

        /// <summary>
        /// No instrument here: no equipment is ever detected.
        /// </summary>
        public bool TryGetConnectedEquipment(out IPhasedArrayProbe probe, out IPhasedArrayAdapterInformation adapter, out bool isUnknownEquipmentConnected)
        {
            probe = null;
            adapter = null;
            isUnknownEquipmentConnected = false;
            return false;
        }

        /// <summary>
        /// Adds a conventional connector to the ones the adapter gives.
        /// </summary>
        internal void AddConventionalConnector(IConventionalConnector connector)
        {
            _conventionalConnectors.Add(connector.Identifier, connector);
        }

        /// <summary>
        /// Adds a phased array connector to the ones the adapter gives (this connector first).
        /// </summary>
        internal void AddPhasedArrayConnector(IPhasedArrayConnector connector)
        {
            _phasedArrayConnectors.Add(connector.Identifier, connector);
        }

        private PhasedArrayAdapter CreateAdapter(IPhasedArrayAdapterInformation information)
        {
            return new PhasedArrayAdapter(information, _phasedArrayConnectors, _conventionalConnectors);
        }
    }
}
