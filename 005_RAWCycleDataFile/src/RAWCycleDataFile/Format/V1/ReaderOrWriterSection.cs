using System;
using System.IO;
using Minoza.DataComponent;
using Minoza.Foundation.ExtensibleFile;
using IReader = Minoza.Foundation.ExtensibleFile.ISectionReader;
using IWriter = Minoza.Foundation.ExtensibleFile.ISectionWriter;
using Version = Minoza.Foundation.ExtensibleFile.Version;
using Runtime = System.Runtime.CompilerServices;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Opens one section, either by reading an existing section or by creating a new one. In
    /// writable mode Reader and Writer are the same object.
    /// </summary>
    internal class ReaderOrWriterSection<CustomHeaderType> : IDisposable where CustomHeaderType : new()
    {
        private readonly bool _sectionWasCreated;
        private readonly bool _isReadonly;

        /// <summary>
        /// Data never starts before this many bytes. MoveCursorTo rejects offsets between 1 and
        /// this size minus one.
        /// </summary>
        public static readonly int CustomHeaderStaticSizeOf = Runtime.Unsafe.SizeOf<CustomHeaderType>();

        public SectionHeader Header;
        public IReader Reader;
        public IWriter Writer;
        public CustomHeaderType CustomHeader;

        public long MaxPositionReached; // Max valued acquired by call to writer to return its position. (Different from writer position cursor, which changes as the section is written).
        public long WrittenCount; // Max position ever encountered during a write..
        public long MaxCountPossible; // Should not match section capacity
        public long CountToKeep;

        public bool SectionWasCreated => _sectionWasCreated;

        public bool IsReadOnly => _isReadonly;

        public ReaderOrWriterSection(ISectionAllocator allocator, Guid guid, Version version, StreamAllocator.SectionParameters parameters,
                                        string humainSectionName, bool isReadonly)
        {
            CustomHeader = new CustomHeaderType();
            _isReadonly = isReadonly;

            // This stores the requested section size in bytes.
            CountToKeep = parameters.RequestedSizeInBytes;

            // Read-only mode requires an existing section. Writable mode reuses an existing
            // section and creates one only when it is absent.
            if (_isReadonly || allocator.SectionExists(guid))
            {
                if (!allocator.SectionExists(guid))
                {
                    // A read-only open of a missing section throws here rather than creating an
                    // empty one.
                    throw new EndOfStreamException($"Section {humainSectionName} not found in file. File may be empty, invalid or file is not of type Historical.");
                }

                ReadSection(allocator, guid, version, parameters);
                _sectionWasCreated = false;
            }
            else
            {
                CreateSection(allocator, guid, version, parameters);
                _sectionWasCreated = true;
            }

            // The assignment compiles because an ISectionWriter is usable as an ISectionReader, so
            // seeks and reads work the same in both modes.
            if (!_isReadonly)
            {
                // Direction of change only one time, not bi-dir.
                Reader = Writer; // to read as well as write.
            }

        }

        /// <summary>
        /// The seek is skipped when the cursor is already there. With a 64-byte custom header,
        /// offset 0 and offsets from 64 up to the section capacity are accepted, while offset 32
        /// throws.
        /// </summary>
        public virtual void MoveCursorTo(long positionInBytes)
        {
            // Early move cursor to three positions inside the Header/On Reader/Writer
            //  If we have several readers pointing to same writer, we cannot always seek with the writer
            if (Reader.Position != positionInBytes)
            {
                if (positionInBytes > Header.SectionCapacity)
                {
                    throw new ArgumentException("Not enough space allocated in section Cycle Data");
                }

                if (positionInBytes != 0 && positionInBytes < CustomHeaderStaticSizeOf)
                {
                    // This would result in overwriting something else than the data we are currently tracking (e.g. the header)
                    throw new InvalidOperationException("Could not write before the start of data");
                }

                // ReaderCursor has changed
                Reader.Seek(positionInBytes, SeekOrigin.Begin);
            }

            // In writable mode the high-water mark is updated on every call, even when no seek
            // happened.
            if (!_isReadonly)
            {
                UpdateMaxPosition();
            }
        }

        public virtual void Dispose()
        {
            // In writable mode both fields hold the same object, which therefore receives Dispose
            // twice.
            Reader?.Dispose();
            Writer?.Dispose();
            // Do not dispose references to the container object, for Reader and Writer, as that is repsonsability of the container the be dispoed.
            Reader = null;
            Header = null;
        }

        /// <summary>
        /// The high-water mark is zeroed before the optional move. Moving to the end of the custom
        /// header then records that offset as the new maximum.
        /// </summary>
        public void Clear(ClearPositionBehaviorEnum behavior)
        {
            Writer?.Clear();
            MaxPositionReached = 0;

            if (behavior == ClearPositionBehaviorEnum.ResetPositionToStart)
            {
                MoveCursorTo(CustomHeaderStaticSizeOf);
            }
        }

        public void UpdateMaxPosition()
        {
            // This value only grows. It needs a Writer, so it is used only in writable mode.
            MaxPositionReached = Math.Max(MaxPositionReached, Writer.Position);
        }


        private void CreateSection(ISectionAllocator allocator, Guid guid, Version version, StreamAllocator.SectionParameters parameters)
        {
            // Register section description
            Header = allocator.AddSectionHeader(guid, version, parameters.RequestedSizeInBytes);
            // A new section always opens a writer, and AutoShrink is passed through unchanged.
            Writer = allocator.GetSectionWriter(guid, parameters.AutoShrink);
        }

        private void ReadSection(ISectionAllocator allocator, Guid guid, Version version, StreamAllocator.SectionParameters parameters)
        {
            Header = allocator.GetSectionHeader(guid);

            if (_isReadonly)
            {
                Reader = allocator.GetSectionReader(guid);
            }
            else
            {
                Writer = allocator.GetSectionWriter(guid, parameters.AutoShrink);
            }

            // The version is checked after the reader or writer is opened. Any header version
            // other than the current one throws.
            if (!FileVersion.CurrentVersion.Equals(Header.Version))
            {
                throw new ArgumentException("Unknown format version");
            }
        }
    }
}
