namespace Minoza.Model.Setup
{
    /// <summary>
    /// The probe assemblies on the connectors of the phased array technology.
    /// </summary>
    public class PhasedArrayTechnologySetup
    {
        /// <summary>
        /// Gets or sets the probe assemblies on the single element connectors.
        /// </summary>
        public SingleElementConnectorSetup SingleElementConnectorSetup { get; set; } = new SingleElementConnectorSetup();

        /// <summary>
        /// Gets or sets the probe assemblies on the multi-element connectors.
        /// </summary>
        public MultiElementConnectorSetup MultiElementConnectorSetup { get; set; } = new MultiElementConnectorSetup();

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
