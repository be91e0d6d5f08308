using System;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// Identifies a gate of a context (beam): the context identifier and the gate identifier.
    /// </summary>
    public struct ContextGateID : IEquatable<ContextGateID>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextGateID"/> struct.
        /// </summary>
        public ContextGateID(uint contextID, GateID gateID)
        {
            ContextID = contextID;
            GateID = gateID;
        }

        /// <summary>
        /// Gets the identifier of the context.
        /// </summary>
        public uint ContextID { get; }

        /// <summary>
        /// Gets the identifier of the gate.
        /// </summary>
        public GateID GateID { get; }

        /// <inheritdoc />
        public bool Equals(ContextGateID other)
        {
            return ContextID == other.ContextID && GateID == other.GateID;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is ContextGateID other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                return ((int)ContextID * 397) ^ (int)GateID;
            }
        }
    }
}
