// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// Identifies an encoder input of the instrument (0 for the first), or time when no encoder is used.
    /// </summary>
    public struct EncoderIdentifier : IEquatable<EncoderIdentifier>
    {
        private const uint TimeIndex = uint.MaxValue;

        private EncoderIdentifier(uint index)
        {
            Index = index;
        }

        /// <summary>
        /// The identifier standing for time, used when positions are not encoded.
        /// </summary>
        public static EncoderIdentifier TimeEncoderIdentifier { get; } = new EncoderIdentifier(TimeIndex);

        /// <summary>
        /// The index of the encoder input; read and written by the setup files.
        /// </summary>
        public uint Index { get; set; }

        /// <summary>
        /// Creates the identifier of the encoder input of index <paramref name="index"/> (0 for the first).
        /// </summary>
        public static EncoderIdentifier Create(uint index)
        {
            return new EncoderIdentifier(index);
        }

        /// <summary>
        /// Tells whether both identifiers name the same encoder.
        /// </summary>
        public static bool operator ==(EncoderIdentifier left, EncoderIdentifier right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Tells whether the identifiers name different encoders.
        /// </summary>
        public static bool operator !=(EncoderIdentifier left, EncoderIdentifier right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// The index of the encoder input.
        /// </summary>
        public uint ToUint()
        {
            return Index;
        }

        /// <summary>
        /// Tells whether <paramref name="other"/> names the same encoder.
        /// </summary>
        public bool Equals(EncoderIdentifier other)
        {
            return other.Index == Index;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is EncoderIdentifier other && Equals(other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return Index.GetHashCode();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return Index == TimeIndex ? "Time" : $"Encoder {Index + 1}";
        }
    }
}
