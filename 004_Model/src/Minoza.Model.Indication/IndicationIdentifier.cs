using System;
using System.Runtime.CompilerServices;

namespace Minoza.Model.Indication
{
    /// <summary>
    /// Identifies an indication of the indication table.
    /// </summary>
    public struct IndicationIdentifier : IEquatable<IndicationIdentifier>
    {
        private readonly uint _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="IndicationIdentifier"/> struct.
        /// </summary>
        /// <param name="value">The number of the identifier.</param>
        /// <param name="debugName">The name the identifier is known by when debugging.</param>
        /// <param name="callerMemberName">The member that created the identifier.</param>
        public IndicationIdentifier(uint value, string debugName = "", [CallerMemberName] string callerMemberName = "")
        {
            _value = value;
            DebugName = !string.IsNullOrWhiteSpace(debugName) ? debugName : callerMemberName;
        }

        /// <summary>
        /// Gets the name the identifier is known by when debugging.
        /// </summary>
        public string DebugName { get; }

        /// <summary>
        /// Gets whether two identifiers are equal.
        /// </summary>
        /// <param name="left">The first identifier.</param>
        /// <param name="right">The second identifier.</param>
        /// <returns>True when they are equal.</returns>
        public static bool operator ==(IndicationIdentifier left, IndicationIdentifier right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Gets whether two identifiers differ.
        /// </summary>
        /// <param name="left">The first identifier.</param>
        /// <param name="right">The second identifier.</param>
        /// <returns>True when they differ.</returns>
        public static bool operator !=(IndicationIdentifier left, IndicationIdentifier right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Gets the identifier that follows one.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The next identifier.</returns>
        public static IndicationIdentifier Increment(IndicationIdentifier identifier)
        {
            return new IndicationIdentifier(checked(identifier._value + 1));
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
        public bool Equals(IndicationIdentifier other)
        {
            return _value == other._value;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is IndicationIdentifier other && Equals(other);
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
