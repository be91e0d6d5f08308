// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System;

namespace Minoza.Foundation.ExtensibleFile
{
    /// <summary>
    /// Format version of a section's data.
    /// </summary>
    public class Version : IEquatable<Version>
    {
        /// <summary>Version major.minor-qualifier.build.</summary>
        public Version(byte major, byte minor, VersionQualifier qualifier, byte build)
        {
            Major = major;
            Minor = minor;
            Qualifier = qualifier;
            Build = build;
        }

        /// <summary>Major number.</summary>
        public byte Major { get; }

        /// <summary>Minor number.</summary>
        public byte Minor { get; }

        /// <summary>Release state.</summary>
        public VersionQualifier Qualifier { get; }

        /// <summary>Build number.</summary>
        public byte Build { get; }

        public bool Equals(Version other)
        {
            return other != null && Major == other.Major && Minor == other.Minor && Qualifier == other.Qualifier
                   && Build == other.Build;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Version);
        }

        public override int GetHashCode()
        {
            return Major << 24 | Minor << 16 | (byte)Qualifier << 8 | Build;
        }

        public override string ToString()
        {
            return $"{Major}.{Minor}-{Qualifier}.{Build}";
        }
    }
}
