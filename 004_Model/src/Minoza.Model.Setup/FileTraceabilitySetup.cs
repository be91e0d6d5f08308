using System.Collections.Generic;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The traceability parameters a setup keeps, with their checksum.
    /// </summary>
    public class FileTraceabilitySetup
    {
        /// <summary>
        /// Gets or sets the checksum of the parameters.
        /// </summary>
        public string Checksum { get; set; }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        public List<KeyValuePairWrapper> TraceabilityParams { get; set; } = new List<KeyValuePairWrapper>();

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
