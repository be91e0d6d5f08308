namespace Minoza.Model.Setup
{
    /// <summary>
    /// The version of a setup's layout: major.minor and a revision, written "1.0R24".
    /// </summary>
    public class Version
    {
        /// <summary>
        /// Initializes a version 0.0R0.
        /// </summary>
        public Version()
        {
        }

        /// <summary>
        /// Initializes a copy of <paramref name="other"/>.
        /// </summary>
        public Version(Version other)
        {
            Major = other.Major;
            Minor = other.Minor;
            Revision = other.Revision;
        }

        /// <summary>
        /// Gets or sets the major number.
        /// </summary>
        public int Major { get; set; }

        /// <summary>
        /// Gets or sets the minor number.
        /// </summary>
        public int Minor { get; set; }

        /// <summary>
        /// Gets or sets the revision number.
        /// </summary>
        public int Revision { get; set; }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is Version other && Major == other.Major && Minor == other.Minor && Revision == other.Revision;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (Major << 24) | (Minor << 16) | (Revision & 0xFFFF);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{Major}.{Minor}R{Revision}";
        }
    }
}
