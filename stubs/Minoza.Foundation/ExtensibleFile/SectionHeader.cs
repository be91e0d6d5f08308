// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System;

namespace Minoza.Foundation.ExtensibleFile
{
    /// <summary>
    /// Entry of a section in the table of an <see cref="ExtensibleFile"/>: where the section lies, how much it can
    /// hold, how much it holds and its checksum.
    /// </summary>
    public class SectionHeader
    {
        internal SectionHeader(Guid guid, Version version, long offset, long sectionCapacity)
        {
            Guid = guid;
            Version = version;
            Offset = offset;
            SectionCapacity = sectionCapacity;
        }

        /// <summary>Identifier of the section.</summary>
        public Guid Guid { get; }

        /// <summary>Format version of the section's data.</summary>
        public Version Version { get; internal set; }

        /// <summary>Bytes reserved for the section.</summary>
        public long SectionCapacity { get; internal set; }

        /// <summary>Bytes written in the section.</summary>
        public long DataSize { get; internal set; }

        /// <summary>Checksum of the data, as of the last save.</summary>
        public uint Checksum { get; internal set; }

        internal long Offset { get; set; }
    }
}
