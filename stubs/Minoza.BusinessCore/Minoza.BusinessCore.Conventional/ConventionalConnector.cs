// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// A conventional connector: it keeps the pulser and receiver probes configured on it and their indexes.
    /// </summary>
    public sealed class ConventionalConnector : IConventionalConnector
    {
        private readonly uint _defaultPulserIndex;
        private readonly uint _defaultReceiverIndex;
        private readonly ObservableValue<IConventionalProbe> _configuredProbePulser;
        private readonly ObservableValue<IConventionalProbe> _configuredProbeReceiver;
        private readonly BoundedValue<uint> _pulserIndex;
        private readonly BoundedValue<uint> _receiverIndex;

        /// <summary>
        /// Creates a connector whose pulser and receiver indexes range from <paramref name="firstIndex"/> to <paramref name="lastIndex"/>
        /// (a fixed index when they are equal), sharing the given pulser voltage.
        /// </summary>
        public ConventionalConnector(ConnectorIdentifier identifier, uint pulserIndex, uint receiverIndex, uint firstIndex, uint lastIndex, bool canConfigureReceiver,
            IChoiceValue<double> pulserVoltage)
        {
            Identifier = identifier;
            _defaultPulserIndex = pulserIndex;
            _defaultReceiverIndex = receiverIndex;
            _pulserIndex = EquipmentValues.Bounded(pulserIndex, firstIndex, lastIndex, UnitType.None, nameof(PulserIndex));
            _receiverIndex = EquipmentValues.Bounded(receiverIndex, firstIndex, lastIndex, UnitType.None, nameof(ReceiverIndex));
            CanConfigureReceiver = EquipmentValues.Observable(canConfigureReceiver, nameof(CanConfigureReceiver));
            PulserVoltage = pulserVoltage;
            _configuredProbePulser = EquipmentValues.Observable<IConventionalProbe>(EquipmentBuilderFactory.CreateDualProbeBuilder().BuildResult(), nameof(ConfiguredProbePulser));
            _configuredProbeReceiver = EquipmentValues.Observable<IConventionalProbe>(null, nameof(ConfiguredProbeReceiver));
        }

        /// <summary>
        /// Identifier of the connector.
        /// </summary>
        public ConnectorIdentifier Identifier { get; }

        /// <summary>
        /// Builders of the probes this connector takes.
        /// </summary>
        public IConventionalEquipmentBuilderFactory EquipmentBuilderFactory { get; } = new ConventionalEquipmentBuilderFactory();

        /// <summary>
        /// The probe configured on the pulser, or null.
        /// </summary>
        public IObservableValue<IConventionalProbe> ConfiguredProbePulser => _configuredProbePulser;

        /// <summary>
        /// The probe configured on the receiver, or null.
        /// </summary>
        public IObservableValue<IConventionalProbe> ConfiguredProbeReceiver => _configuredProbeReceiver;

        /// <summary>
        /// Whether a receiver probe can be configured apart from the pulser's.
        /// </summary>
        public IObservableValue<bool> CanConfigureReceiver { get; }

        /// <summary>
        /// Index of the pulser.
        /// </summary>
        public IBoundedValue<uint> PulserIndex => _pulserIndex;

        /// <summary>
        /// Index of the receiver.
        /// </summary>
        public IBoundedValue<uint> ReceiverIndex => _receiverIndex;

        /// <summary>
        /// Pulser voltage, in volts.
        /// </summary>
        public IChoiceValue<double> PulserVoltage { get; }

        /// <summary>
        /// Configures a copy of a probe on the pulser.
        /// </summary>
        public void ConfigureProbe(IConventionalProbe probe)
        {
            _configuredProbePulser.SetValue(probe == null ? null : new ConventionalProbe(probe));
        }

        /// <summary>
        /// Configures a copy of a probe on the receiver.
        /// </summary>
        public void ConfigureProbeReceiver(IConventionalProbe probe)
        {
            _configuredProbeReceiver.SetValue(probe == null ? null : new ConventionalProbe(probe));
        }

        /// <summary>
        /// Gives the pulser probe the user defined identifiers of another.
        /// </summary>
        public void SetConfiguredProbePulserUserDefinedIdentifiers(IConventionalProbe probe)
        {
            _configuredProbePulser.SetValue(Rename(_configuredProbePulser.Value, probe));
        }

        /// <summary>
        /// Gives the receiver probe the user defined identifiers of another.
        /// </summary>
        public void SetConfiguredProbeReceiverUserDefinedIdentifiers(IConventionalProbe probe)
        {
            _configuredProbeReceiver.SetValue(Rename(_configuredProbeReceiver.Value, probe));
        }

        /// <summary>
        /// Puts the pulser and receiver indexes back to their defaults.
        /// </summary>
        public void ResetPulserAndReceiver()
        {
            _pulserIndex.SetValue(_defaultPulserIndex);
            _receiverIndex.SetValue(_defaultReceiverIndex);
        }

        private static IConventionalProbe Rename(IConventionalProbe configured, IConventionalProbe probe)
        {
            if (configured == null || probe == null)
            {
                return configured;
            }

            var renamed = new ConventionalProbe(configured);
            if (renamed.Pulser != null && probe.Pulser != null)
            {
                renamed.Pulser.UserDefinedIdentifier = probe.Pulser.UserDefinedIdentifier;
            }

            if (renamed.Wedge != null && probe.Wedge != null)
            {
                renamed.Wedge.UserDefinedIdentifier = probe.Wedge.UserDefinedIdentifier;
            }

            return renamed;
        }
    }
}
