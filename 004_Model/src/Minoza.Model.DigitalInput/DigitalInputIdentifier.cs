using System;

namespace Minoza.Model.DigitalInput
{
    /// <summary>
    /// Identifies a digital input of the instrument.
    /// </summary>
    public struct DigitalInputIdentifier : IEquatable<DigitalInputIdentifier>
    {
        private readonly uint _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalInputIdentifier"/> struct.
        /// </summary>
        /// <param name="value">The number of the identifier.</param>
        public DigitalInputIdentifier(uint value)
        {
            _value = value;
        }

        /// <summary>
        /// Gets whether two identifiers are equal.
        /// </summary>
        /// <param name="left">The first identifier.</param>
        /// <param name="right">The second identifier.</param>
        /// <returns>True when they are equal.</returns>
        public static bool operator ==(DigitalInputIdentifier left, DigitalInputIdentifier right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Gets whether two identifiers differ.
        /// </summary>
        /// <param name="left">The first identifier.</param>
        /// <param name="right">The second identifier.</param>
        /// <returns>True when they differ.</returns>
        public static bool operator !=(DigitalInputIdentifier left, DigitalInputIdentifier right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Gets the number of the identifier.
        /// </summary>
        /// <returns>The number.</returns>
        public uint ToUint()
        {
            return _value;
        }

        /// <inheritdoc />
        public bool Equals(DigitalInputIdentifier other)
        {
            return _value == other._value;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is DigitalInputIdentifier other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
