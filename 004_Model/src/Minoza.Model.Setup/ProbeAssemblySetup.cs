namespace Minoza.Model.Setup
{
    /// <summary>
    /// The setup of the probe assembly on one connector: its receiver and legs.
    /// </summary>
    public class ProbeAssemblySetup
    {
        /// <summary>
        /// Gets or sets the identifier of the connector of the pulser.
        /// </summary>
        public int ConnectorIdentifier { get; set; }

        /// <summary>
        /// Gets or sets whether the assembly has a receiver apart from the pulser.
        /// </summary>
        public bool ProbeAssemblyHasReceiver { get; set; }

        /// <summary>
        /// Gets or sets whether the pulser and receiver are centered on each other.
        /// </summary>
        public bool ProbeAssemblyIsCentered { get; set; }

        /// <summary>
        /// Gets or sets the number of legs between the pulser and the receiver.
        /// </summary>
        public int LegCount { get; set; }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return SetupEquality.AreEqual(this, obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return SetupEquality.GetHashCode(this);
        }
    }
}
