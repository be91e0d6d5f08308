using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// A probe configured on a connector: its transducer, its wedge and their position.
    /// </summary>
    public interface IProbe
    {
        /// <summary>
        /// Gets the identifier of the probe (its connector and role).
        /// </summary>
        ProbeId Id { get; }

        /// <summary>
        /// Gets the probe configuration.
        /// </summary>
        IChoiceProperty<ProbeConfigurationType> ProbeConfiguration { get; }

        /// <summary>
        /// Gets the configured transducer.
        /// </summary>
        IValueProperty<IProbeData> ConfiguredTransducer { get; }

        /// <summary>
        /// Gets the configured wedge.
        /// </summary>
        IValueProperty<IProbeData> ConfiguredWedge { get; }

        /// <summary>
        /// Gets the first pulsing connector.
        /// </summary>
        INumericProperty<uint> FirstPulsingConnector { get; }

        /// <summary>
        /// Gets the first receiving connector.
        /// </summary>
        INumericProperty<uint> FirstReceivingConnector { get; }

        /// <summary>
        /// Gets the position of the probe on the specimen.
        /// </summary>
        IMechanicalSettings MechanicalSettings { get; }

        /// <summary>
        /// Gets the shapes of the probe.
        /// </summary>
        IProbeGeometry Geometry { get; }

        /// <summary>
        /// Gets the transducers that can be configured.
        /// </summary>
        IObservableReadOnlyList<IProbeData> CompatibleTransducers { get; }

        /// <summary>
        /// Gets the wedges that can be configured.
        /// </summary>
        IObservableReadOnlyList<IProbeData> CompatibleWedges { get; }
    }
}
