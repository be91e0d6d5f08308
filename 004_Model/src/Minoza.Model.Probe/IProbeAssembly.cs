using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// The probes of a connector: the pulser, and the receiver of a pitch-catch assembly.
    /// </summary>
    public interface IProbeAssembly
    {
        /// <summary>
        /// Gets the name given by the user.
        /// </summary>
        IValueProperty<string> UserName { get; }

        /// <summary>
        /// Gets the identifier of the connector.
        /// </summary>
        ProbeId ConnectorIdentifier { get; }

        /// <summary>
        /// Gets the pulsing probe.
        /// </summary>
        IProbe Pulser { get; }

        /// <summary>
        /// Gets the receiving probe, null when there is none.
        /// </summary>
        IValueProperty<IProbe> Receiver { get; }

        /// <summary>
        /// Gets whether the assembly has a receiver.
        /// </summary>
        IValueProperty<bool> HasReceiver { get; }

        /// <summary>
        /// Gets the number of legs.
        /// </summary>
        INumericProperty<int> LegCount { get; }

        /// <summary>
        /// Gets the separation between the pulser and the receiver.
        /// </summary>
        INumericProperty<double> ProbeSeparation { get; }

        /// <summary>
        /// Gets the depth where the beams cross, in percent of the thickness.
        /// </summary>
        INumericProperty<double> CrossingDepthPercentage { get; }

        /// <summary>
        /// Gets the depth where the beams cross.
        /// </summary>
        INumericProperty<double> CrossingDepth { get; }

        /// <summary>
        /// Gets whether the assembly is centered.
        /// </summary>
        IValueProperty<bool> IsCentered { get; }

        /// <summary>
        /// Gets the position of the assembly on the specimen.
        /// </summary>
        IMechanicalSettings MechanicalSettings { get; }
    }
}
