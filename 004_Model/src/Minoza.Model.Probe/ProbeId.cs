using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// Identifies a configured probe: the connector it is plugged on and whether it is the pulser or the receiver.
    /// </summary>
    public struct ProbeId
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProbeId"/> struct.
        /// </summary>
        /// <param name="connectorType">The kind of connector.</param>
        /// <param name="id">The connector identifier number.</param>
        /// <param name="isPulser">Whether the probe is the pulser of its assembly.</param>
        public ProbeId(ConnectorType connectorType, int id, bool isPulser)
        {
            ConnectorType = connectorType;
            Id = id;
            IsPulser = isPulser;
        }

        /// <summary>
        /// Gets the kind of connector.
        /// </summary>
        public ConnectorType ConnectorType { get; }

        /// <summary>
        /// Gets the connector identifier number.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Gets whether the probe is the pulser of its assembly (otherwise the receiver).
        /// </summary>
        public bool IsPulser { get; }
    }
}
