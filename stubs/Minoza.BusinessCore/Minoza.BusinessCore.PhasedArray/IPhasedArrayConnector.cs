// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Value;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// A phased array connector of the instrument: the probe configured on it, its adapter and its pulser.
    /// </summary>
    public interface IPhasedArrayConnector
    {
        /// <summary>
        /// Identifier of the connector.
        /// </summary>
        ConnectorIdentifier Identifier { get; }

        /// <summary>
        /// Builders of the probes this connector takes.
        /// </summary>
        IPhasedArrayEquipmentBuilderFactory EquipmentBuilderFactory { get; }

        /// <summary>
        /// The probe configured on the connector, or null.
        /// </summary>
        IObservableValue<IPhasedArrayProbe> ConfiguredProbe { get; }

        /// <summary>
        /// The adapter configured on the connector.
        /// </summary>
        IObservableValue<PhasedArrayAdapter> ConfiguredAdapter { get; }

        /// <summary>
        /// Probe configurations the connector supports.
        /// </summary>
        IReadOnlyList<ProbeConfigurationType> SupportedProbeConfigurationTypes { get; }

        /// <summary>
        /// Pulser voltage, in volts.
        /// </summary>
        IChoiceValue<double> PulserVoltage { get; }

        /// <summary>
        /// Whether the pulser runs at its safe (reduced) voltage.
        /// </summary>
        IObservableValue<bool> PulseSafety { get; }

        /// <summary>
        /// First element used by the pulser.
        /// </summary>
        IBoundedValue<uint> ElementOffset { get; }

        /// <summary>
        /// First element used by the receiver.
        /// </summary>
        IBoundedValue<uint> ReceiverElementOffset { get; }

        /// <summary>
        /// Configures a probe on the connector.
        /// </summary>
        void ConfigureProbe(IPhasedArrayProbe probe);

        /// <summary>
        /// Removes the configured probe.
        /// </summary>
        void RemoveProbe();

        /// <summary>
        /// Gives the configured probe the user defined identifiers of another.
        /// </summary>
        void SetConfiguredProbeUserDefinedIdentifiers(IPhasedArrayProbe probe);

        /// <summary>
        /// Configures the adapter plugged on the connector.
        /// </summary>
        void ConfigureAdapter(IPhasedArrayAdapterInformation adapter);

        /// <summary>
        /// Puts the element offsets back to the first element.
        /// </summary>
        void ResetElementOffset();

        /// <summary>
        /// Puts the pulser voltage back to its default.
        /// </summary>
        void FallBackToDefaultVoltage();

        /// <summary>
        /// The probe and adapter the instrument detects on the connector.
        /// </summary>
        bool TryGetConnectedEquipment(out IPhasedArrayProbe probe, out IPhasedArrayAdapterInformation adapter, out bool isUnknownEquipmentConnected);
    }
}
