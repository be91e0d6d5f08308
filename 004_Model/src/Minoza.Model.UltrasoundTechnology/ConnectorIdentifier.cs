using System;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Identifies a connector of the instrument; two identifiers are equal when their identifier numbers are.
    /// </summary>
    public sealed class ConnectorIdentifier : IEquatable<ConnectorIdentifier>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorIdentifier"/> class.
        /// </summary>
        /// <param name="identifier">The identifier number of the connector.</param>
        /// <param name="name">The name of the connector.</param>
        /// <param name="connectorType">The kind of connector.</param>
        public ConnectorIdentifier(uint identifier, string name = "", ConnectorType connectorType = ConnectorType.PhasedArray)
        {
            Identifier = identifier;
            Name = name ?? string.Empty;
            ConnectorType = connectorType;
        }

        /// <summary>
        /// Gets the identifier number of the connector.
        /// </summary>
        public uint Identifier { get; }

        /// <summary>
        /// Gets the identifier number of the connector, as stored in the setup.
        /// </summary>
        public int Id => (int)Identifier;

        /// <summary>
        /// Gets the name of the connector.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the kind of connector.
        /// </summary>
        public ConnectorType ConnectorType { get; }

        /// <inheritdoc />
        public bool Equals(ConnectorIdentifier other)
        {
            return !ReferenceEquals(other, null) && Identifier == other.Identifier;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as ConnectorIdentifier);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return Identifier.GetHashCode();
        }

        /// <summary>
        /// Tells whether two identifiers are equal.
        /// </summary>
        public static bool operator ==(ConnectorIdentifier left, ConnectorIdentifier right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        /// <summary>
        /// Tells whether two identifiers differ.
        /// </summary>
        public static bool operator !=(ConnectorIdentifier left, ConnectorIdentifier right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? Identifier.ToString() : Name;
        }
    }
}
