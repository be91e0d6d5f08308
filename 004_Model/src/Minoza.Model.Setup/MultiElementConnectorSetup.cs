using System.Collections.Generic;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The probe assemblies on multi-element connectors.
    /// </summary>
    public class MultiElementConnectorSetup
    {
        /// <summary>
        /// Gets or sets the setups of the probe assemblies.
        /// </summary>
        public List<ProbeAssemblySetup> ProbeAssembliesSetup { get; set; } = new List<ProbeAssemblySetup>();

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
