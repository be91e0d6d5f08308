// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System;

namespace Minoza.Foundation.ExtensibleFile
{
    /// <summary>
    /// Creates and opens the sections of a file.
    /// </summary>
    public interface ISectionAllocator
    {
        /// <summary>True when the file has the section.</summary>
        bool SectionExists(Guid sectionGuid);

        /// <summary>The entry of the section; null when it does not exist.</summary>
        SectionHeader GetSectionHeader(Guid sectionGuid);

        /// <summary>Adds a section of <paramref name="sectionCapacity"/> bytes and returns its entry.</summary>
        SectionHeader AddSectionHeader(Guid sectionGuid, Version dataVersion, long sectionCapacity);

        /// <summary>A reader of the section.</summary>
        ISectionReader GetSectionReader(Guid sectionGuid);

        /// <summary>A writer of the section.</summary>
        ISectionWriter GetSectionWriter(Guid sectionGuid, bool autoShrinkOnClose);
    }
}
