using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The source of a C-scan: the amplitude or position of a gate, or the thickness.
    /// </summary>
    public class CScanSourceSetup
    {
        /// <summary>
        /// Gets or sets the gate of an amplitude or position source; null for the thickness.
        /// </summary>
        public GateID? Gate { get; set; }

        /// <summary>
        /// Gets or sets whether the source is the amplitude in the gate.
        /// </summary>
        public bool IsAmplitude { get; set; }

        /// <summary>
        /// Gets or sets whether the source is the position in the gate.
        /// </summary>
        public bool IsPosition { get; set; }

        /// <summary>
        /// Gets or sets whether the source is the thickness.
        /// </summary>
        public bool IsThickness { get; set; }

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
