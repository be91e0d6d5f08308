using System;

namespace Minoza.Model.Alarm
{
    /// <summary>
    /// Identifies an alarm; the number is the one of the business alarms of the groups.
    /// </summary>
    public struct AlarmIdentifier : IEquatable<AlarmIdentifier>
    {
        private readonly uint _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmIdentifier"/> struct.
        /// </summary>
        /// <param name="value">The number of the identifier.</param>
        public AlarmIdentifier(uint value)
        {
            _value = value;
        }

        /// <summary>
        /// Gets whether two identifiers are equal.
        /// </summary>
        /// <param name="left">The first identifier.</param>
        /// <param name="right">The second identifier.</param>
        /// <returns>True when they are equal.</returns>
        public static bool operator ==(AlarmIdentifier left, AlarmIdentifier right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Gets whether two identifiers differ.
        /// </summary>
        /// <param name="left">The first identifier.</param>
        /// <param name="right">The second identifier.</param>
        /// <returns>True when they differ.</returns>
        public static bool operator !=(AlarmIdentifier left, AlarmIdentifier right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Gets the number of the identifier as a signed integer.
        /// </summary>
        /// <returns>The number.</returns>
        public int ToInt()
        {
            return (int)_value;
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
        public bool Equals(AlarmIdentifier other)
        {
            return _value == other._value;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is AlarmIdentifier other && Equals(other);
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
