/*
 * Wraps an ExtensibleFile as an ISectionAllocator. It passes section lookup and creation straight
 * through, and picks a cache size for each section reader or writer. The cache size starts from a
 * fixed default for each known section GUID (descriptor, data, position). It is limited to the
 * section's capacity, raised to at least one system page, and rounded up to whole pages. Any other
 * GUID throws ArgumentException.
 */
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.Foundation.ExtensibleFile;
using System;
using System.Linq;
using System.IO;
using Version = Minoza.Foundation.ExtensibleFile.Version;
using Minoza.DataAbstraction.RAWCycleDataFile;

namespace Minoza.DataAbstraction.RawCycleFile.Details
{
    internal class SectionAllocator : ISectionAllocator
    {
        private ExtensibleFile _file;

        public SectionAllocator(ExtensibleFile file)
        {
            _file = file;
        }

        public long AvailableCapacity
        {
            get
            {
                return _file.AvailableCapacity;
            }
        }

        public string Name
        {
            get
            {
                return _file.Path;
            }
        }

        public SectionHeader GetSectionHeader(Guid sectionGuid)
        {
            return _file.GetSectionHeader(sectionGuid);
        }

        /// <summary>
        /// The header is read back from the file after the section is added, so the caller gets the
        /// file's own view of it.
        /// </summary>
        public SectionHeader AddSectionHeader(Guid sectionGuid, Version dataVersion, long sectionCapacity)
        {
            _file.AddSection(sectionGuid, dataVersion, sectionCapacity);
            return _file.GetSectionHeader(sectionGuid);
        }
        
        public ISectionReader GetSectionReader(Guid sectionGuid)
        {
            var header = _file.GetSectionHeader(sectionGuid);
            long requestedSize = DefaultCachedSize(sectionGuid);
            long cacheSize = BestCacheSize(header.SectionCapacity, requestedSize);
            // Readers always pass true as the third argument, while writers forward the caller's
            // autoShrinkOnClose.
            return _file.GetSectionReader(sectionGuid, cacheSize, true);
        }

        public ISectionWriter GetSectionWriter(Guid sectionGuid, bool autoShrinkOnClose)
        {
            var header = _file.GetSectionHeader(sectionGuid);
            long requestedSize = DefaultCachedSize(sectionGuid);
            long cacheSize = BestCacheSize(header.SectionCapacity, requestedSize);
            return _file.GetSectionWriter(sectionGuid, cacheSize, autoShrinkOnClose);
        }

        public bool SectionExists(Guid sectionGuid)
        {
            // Within this class, only this method checks that the file is open, and it reports a
            // closed file as EndOfStreamException.
            if (_file.IsOpened == false)
            {
                throw new EndOfStreamException("Extensible file is not opened");
            }
            return _file.SectionExists(sectionGuid);
        }

        private long DefaultCachedSize(Guid sectionGuid)
        {
            if (sectionGuid == DataFileDefinition.DescriptorSection.Guid)
                return 10485760L;
            if (sectionGuid == DataFileDefinition.DataSection.Guid)
                return 65536L;
            if (sectionGuid == DataFileDefinition.PositionSection.Guid)
                return 5242880L;
            throw new ArgumentException("Unknown section GUID");
        }

        /// <summary>
        /// With a 4096-byte page: capacity 1000 and request 65536 give 1000, raised to 4096.
        /// Capacity 200000 and request 65536 give 65536, already a whole number of pages. Capacity
        /// 70000 and request 5242880 give 70000, rounded up to 73728. The value is capped at
        /// Int32.MaxValue before rounding.
        /// </summary>
        private static long BestCacheSize(long sectionSize, long requestedCacheSize)
        {
            return RoundUpToNearestMultiple(Math.Min(Math.Max(Math.Min(sectionSize, requestedCacheSize), Environment.SystemPageSize), Int32.MaxValue), Environment.SystemPageSize);
        }

        private static Int64 RoundDownToNearestMultiple(Int64 number, Int64 multiple)
        {
            return number < 0 ? (number - multiple + 1) / multiple * multiple : (number / multiple) * multiple;
        }
        /// <summary>
        /// Adds multiple minus one before the integer division, so 5000 with 4096 gives (5000 +
        /// 4095) / 4096 = 2, then 8192.
        /// </summary>
        private static Int64 RoundUpToNearestMultiple(Int64 number, Int64 multiple)
        {
            return number < 0 ? (number / multiple) * multiple : ((number + multiple - 1) / multiple) * multiple;
        }
    }
}
