using System;

namespace Minoza.Model.Inspection.Encoder
{
    /// <summary>
    /// Identifies an encoder of the model: 0 is the time, the others are the instrument encoders numbered from 1.
    /// </summary>
    public struct EncoderIdentifier : IEquatable<EncoderIdentifier>
    {
        private readonly uint _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="EncoderIdentifier"/> struct.
        /// </summary>
        /// <param name="value">The number of the encoder, 0 for the time.</param>
        public EncoderIdentifier(uint value)
        {
            _value = value;
        }

        /// <summary>
        /// Gets the identifier of the time, used as an encoder.
        /// </summary>
        public static EncoderIdentifier Time { get; } = new EncoderIdentifier(0);

        /// <summary>
        /// Gets whether two identifiers are equal.
        /// </summary>
        /// <param name="left">The first identifier.</param>
        /// <param name="right">The second identifier.</param>
        /// <returns>True when they are equal.</returns>
        public static bool operator ==(EncoderIdentifier left, EncoderIdentifier right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Gets whether two identifiers differ.
        /// </summary>
        /// <param name="left">The first identifier.</param>
        /// <param name="right">The second identifier.</param>
        /// <returns>True when they differ.</returns>
        public static bool operator !=(EncoderIdentifier left, EncoderIdentifier right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Gets the number of the encoder.
        /// </summary>
        /// <returns>The number, 0 for the time.</returns>
        public uint ToUint()
        {
            return _value;
        }

        /// <inheritdoc />
        public bool Equals(EncoderIdentifier other)
        {
            return _value == other._value;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is EncoderIdentifier other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return this == Time ? "Time" : "Encoder " + _value;
        }
    }
}
