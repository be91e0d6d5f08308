// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// A conventional connector of the instrument: the pulser and receiver probes configured on it.
    /// </summary>
    public interface IConventionalConnector
    {
        /// <summary>
        /// Identifier of the connector.
        /// </summary>
        ConnectorIdentifier Identifier { get; }

        /// <summary>
        /// Builders of the probes this connector takes.
        /// </summary>
        IConventionalEquipmentBuilderFactory EquipmentBuilderFactory { get; }

        /// <summary>
        /// The probe configured on the pulser, or null.
        /// </summary>
        IObservableValue<IConventionalProbe> ConfiguredProbePulser { get; }

        /// <summary>
        /// The probe configured on the receiver, or null.
        /// </summary>
        IObservableValue<IConventionalProbe> ConfiguredProbeReceiver { get; }

        /// <summary>
        /// Whether a receiver probe can be configured apart from the pulser's.
        /// </summary>
        IObservableValue<bool> CanConfigureReceiver { get; }

        /// <summary>
        /// Index of the pulser (fixed on a conventional connector, an element on a phased array connector).
        /// </summary>
        IBoundedValue<uint> PulserIndex { get; }

        /// <summary>
        /// Index of the receiver.
        /// </summary>
        IBoundedValue<uint> ReceiverIndex { get; }

        /// <summary>
        /// Pulser voltage, in volts.
        /// </summary>
        IChoiceValue<double> PulserVoltage { get; }

        /// <summary>
        /// Configures a probe on the pulser.
        /// </summary>
        void ConfigureProbe(IConventionalProbe probe);

        /// <summary>
        /// Configures a probe on the receiver.
        /// </summary>
        void ConfigureProbeReceiver(IConventionalProbe probe);

        /// <summary>
        /// Gives the pulser probe the user defined identifiers of another.
        /// </summary>
        void SetConfiguredProbePulserUserDefinedIdentifiers(IConventionalProbe probe);

        /// <summary>
        /// Gives the receiver probe the user defined identifiers of another.
        /// </summary>
        void SetConfiguredProbeReceiverUserDefinedIdentifiers(IConventionalProbe probe);

        /// <summary>
        /// Puts the pulser and receiver indexes back to their defaults.
        /// </summary>
        void ResetPulserAndReceiver();
    }
}
