namespace Minoza.Model.Setup
{
    /// <summary>
    /// The probe assemblies on the connectors of the conventional technology.
    /// </summary>
    public class ConventionalTechnologySetup
    {
        /// <summary>
        /// Gets or sets the probe assemblies on the single element connectors.
        /// </summary>
        public SingleElementConnectorSetup SingleElementConnectorSetup { get; set; } = new SingleElementConnectorSetup();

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
