// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
// Layout of its own: a table of sections in the first 4 KiB (magic, file type, checksum type, section count, then
// per section its Guid, version, offset, capacity, data size and Raw32 checksum), each section's bytes in a region
// of its capacity further on. Regions are not filled in advance, so reserved space costs no disk until written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Minoza.Foundation.ExtensibleFile.Headers;

namespace Minoza.Foundation.ExtensibleFile
{
    /// <summary>
    /// A file of sections identified by Guid, each with a version, a capacity and a checksum.
    /// </summary>
    public class ExtensibleFile : IDisposable
    {
        private const string Magic = "MZEXTF01";
        private const int TableSize = 4096;
        private const int EntrySize = 16 + 4 + 8 + 8 + 8 + 4;
        private const int TableStart = 8 + 4 + 4 + 4;
        private const int MaximumSectionCount = (TableSize - TableStart) / EntrySize;

        private readonly ExtensibleFileType _type;
        private readonly ChecksumType _checksumType;
        private readonly bool _verifyChecksumsOnOpen;
        private readonly List<SectionHeader> _sections = new List<SectionHeader>();
        private FileStream _stream;
        private bool _deleteFileOnClose;

        /// <summary>Kinds of extensible file.</summary>
        public enum ExtensibleFileType
        {
            /// <summary>A plain extensible file.</summary>
            ExtensibleFile = 1
        }

        /// <summary>What replacing a section may do to its capacity.</summary>
        public enum ResizeOption
        {
            /// <summary>The capacity may shrink to the size asked.</summary>
            AllowShrink
        }

        /// <summary>An extensible file, not open yet.</summary>
        public ExtensibleFile(ExtensibleFileType type, ChecksumType checksumType, bool verifyChecksumsOnOpen)
        {
            _type = type;
            _checksumType = checksumType;
            _verifyChecksumsOnOpen = verifyChecksumsOnOpen;
        }

        /// <summary>Path of the open file.</summary>
        public string Path { get; private set; }

        /// <summary>True while open.</summary>
        public bool IsOpened => _stream != null;

        /// <summary>True while not open.</summary>
        public bool IsClosed => _stream == null;

        /// <summary>True when open for writing.</summary>
        public bool IsWritable => _stream != null && _stream.CanWrite;

        /// <summary>Bytes reserved in the sections and not written yet.</summary>
        public long AvailableCapacity => _sections.Sum(s => s.SectionCapacity - s.DataSize);

        /// <summary>
        /// Opens (or creates, as <paramref name="fileMode"/> says) the file. A new file gets an empty table and, when
        /// <paramref name="initialSizeInBytes"/> is positive, that length.
        /// </summary>
        public void Open(string path, FileMode fileMode, long initialSizeInBytes, bool allowWrite,
                         bool deleteFileOnClose = false, FileShare fileShare = FileShare.None)
        {
            if (IsOpened)
            {
                throw new InvalidOperationException($"{Path} is already open");
            }
            var access = allowWrite ? System.IO.FileAccess.ReadWrite : System.IO.FileAccess.Read;
            var stream = new FileStream(path, fileMode, access, fileShare);
            try
            {
                _sections.Clear();
                if (stream.Length == 0)
                {
                    if (!allowWrite)
                    {
                        throw new InvalidDataException($"{path} is empty");
                    }
                    _stream = stream;
                    WriteTable();
                    if (initialSizeInBytes > TableSize)
                    {
                        stream.SetLength(initialSizeInBytes);
                    }
                }
                else
                {
                    _stream = stream;
                    ReadTable();
                }
            }
            catch
            {
                _stream = null;
                stream.Dispose();
                throw;
            }
            Path = path;
            _deleteFileOnClose = deleteFileOnClose;
        }

        /// <summary>Adds an empty section of <paramref name="capacity"/> bytes.</summary>
        public void AddSection(Guid guid, Version version, long capacity)
        {
            RequireWritable();
            if (SectionExists(guid))
            {
                throw new ArgumentException($"Section {guid} already exists");
            }
            if (_sections.Count == MaximumSectionCount)
            {
                throw new InvalidOperationException($"An extensible file holds at most {MaximumSectionCount} sections");
            }
            _sections.Add(new SectionHeader(guid, version, EndOfRegions(), capacity));
        }

        /// <summary>Empties a section, gives it <paramref name="version"/> and a capacity of at least <paramref name="capacity"/>.</summary>
        public void ReplaceSection(Guid guid, long capacity, Version version, ResizeOption option)
        {
            RequireWritable();
            var header = RequireSection(guid);
            if (capacity > header.SectionCapacity)
            {
                header.Offset = EndOfRegions();
                header.SectionCapacity = capacity;
            }
            else if (option == ResizeOption.AllowShrink)
            {
                header.SectionCapacity = capacity;
            }
            header.Version = version;
            header.DataSize = 0;
        }

        /// <summary>True when the file has the section.</summary>
        public bool SectionExists(Guid guid)
        {
            return _sections.Any(s => s.Guid == guid);
        }

        /// <summary>The entry of the section; null when it does not exist.</summary>
        public SectionHeader GetSectionHeader(Guid guid)
        {
            return _sections.FirstOrDefault(s => s.Guid == guid);
        }

        /// <summary>A reader of the section, its cursor at the start.</summary>
        public ISectionReader GetSectionReader(Guid guid, long cacheSize, bool clearCacheIfLast)
        {
            RequireOpened();
            return new SectionStream(this, RequireSection(guid), false);
        }

        /// <summary>A writer of the section, its cursor at the start.</summary>
        public ISectionWriter GetSectionWriter(Guid guid, long cacheSize, bool clearCacheWhenDisposed)
        {
            RequireWritable();
            return new SectionStream(this, RequireSection(guid), true);
        }

        /// <summary>Writes the table, with each section's checksum, to the file.</summary>
        public void Save()
        {
            RequireWritable();
            foreach (var section in _sections)
            {
                section.Checksum = ComputeChecksum(section);
            }
            WriteTable();
            _stream.Flush();
        }

        /// <summary>Saves (when writable) and closes the file.</summary>
        public void Close()
        {
            if (IsWritable)
            {
                Save();
            }
            DiscardPendingChangesAndClose();
        }

        /// <summary>Closes the file without writing its table: the file keeps the table last saved.</summary>
        public void DiscardPendingChangesAndClose()
        {
            if (_stream == null)
            {
                return;
            }
            _stream.Dispose();
            _stream = null;
            _sections.Clear();
            if (_deleteFileOnClose)
            {
                File.Delete(Path);
            }
        }

        public void Dispose()
        {
            Close();
        }

        internal uint ComputeChecksum(SectionHeader section)
        {
            uint sum = 0;
            var buffer = new byte[64 * 1024];
            for (long done = 0; done < section.DataSize;)
            {
                int length = (int)Math.Min(buffer.Length, section.DataSize - done);
                Array.Clear(buffer, 0, buffer.Length);
                ReadAt(section, done, buffer, 0, length);
                for (int i = 0; i < length; i += 4)
                {
                    unchecked
                    {
                        sum += BitConverter.ToUInt32(buffer, i);
                    }
                }
                done += length;
            }
            return sum;
        }

        internal void ReadAt(SectionHeader section, long position, byte[] buffer, int offset, int count)
        {
            if (position + count > section.DataSize)
            {
                throw new EndOfStreamException($"Reading past the data of section {section.Guid}");
            }
            lock (_stream)
            {
                _stream.Seek(section.Offset + position, SeekOrigin.Begin);
                for (int read = 0; read < count;)
                {
                    int n = _stream.Read(buffer, offset + read, count - read);
                    if (n == 0)
                    {
                        // Never written: a hole of the region reads as zeros.
                        Array.Clear(buffer, offset + read, count - read);
                        break;
                    }
                    read += n;
                }
            }
        }

        internal void WriteAt(SectionHeader section, long position, byte[] buffer, int offset, int count)
        {
            if (position + count > section.SectionCapacity)
            {
                throw new IOException($"Section {section.Guid} can't hold {position + count} bytes (capacity {section.SectionCapacity})");
            }
            lock (_stream)
            {
                _stream.Seek(section.Offset + position, SeekOrigin.Begin);
                _stream.Write(buffer, offset, count);
            }
            section.DataSize = Math.Max(section.DataSize, position + count);
        }

        internal void Flush()
        {
            lock (_stream)
            {
                _stream.Flush();
            }
        }

        private long EndOfRegions()
        {
            return _sections.Count == 0 ? TableSize : _sections.Max(s => s.Offset + s.SectionCapacity);
        }

        private SectionHeader RequireSection(Guid guid)
        {
            return GetSectionHeader(guid) ?? throw new ArgumentException($"Section {guid} not found in {Path}");
        }

        private void RequireOpened()
        {
            if (!IsOpened)
            {
                throw new InvalidOperationException("The extensible file is not open");
            }
        }

        private void RequireWritable()
        {
            RequireOpened();
            if (!IsWritable)
            {
                throw new InvalidOperationException($"{Path} is not open for writing");
            }
        }

        private void WriteTable()
        {
            var table = new byte[TableSize];
            using (var writer = new BinaryWriter(new MemoryStream(table)))
            {
                writer.Write(Encoding.ASCII.GetBytes(Magic));
                writer.Write((int)_type);
                writer.Write((int)_checksumType);
                writer.Write(_sections.Count);
                foreach (var section in _sections)
                {
                    writer.Write(section.Guid.ToByteArray());
                    writer.Write(section.Version.Major);
                    writer.Write(section.Version.Minor);
                    writer.Write((byte)section.Version.Qualifier);
                    writer.Write(section.Version.Build);
                    writer.Write(section.Offset);
                    writer.Write(section.SectionCapacity);
                    writer.Write(section.DataSize);
                    writer.Write(section.Checksum);
                }
            }
            lock (_stream)
            {
                _stream.Seek(0, SeekOrigin.Begin);
                _stream.Write(table, 0, table.Length);
            }
        }

        private void ReadTable()
        {
            var table = new byte[TableSize];
            _stream.Seek(0, SeekOrigin.Begin);
            if (_stream.Read(table, 0, table.Length) < TableStart)
            {
                throw new InvalidDataException("Not an extensible file: table too short");
            }
            using (var reader = new BinaryReader(new MemoryStream(table)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(Magic.Length)) != Magic)
                {
                    throw new InvalidDataException("Not an extensible file");
                }
                reader.ReadInt32();
                reader.ReadInt32();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    var guid = new Guid(reader.ReadBytes(16));
                    var version = new Version(reader.ReadByte(), reader.ReadByte(), (VersionQualifier)reader.ReadByte(), reader.ReadByte());
                    var section = new SectionHeader(guid, version, reader.ReadInt64(), reader.ReadInt64())
                    {
                        DataSize = reader.ReadInt64(),
                        Checksum = reader.ReadUInt32()
                    };
                    _sections.Add(section);
                }
            }
            if (_verifyChecksumsOnOpen)
            {
                foreach (var section in _sections.Where(s => ComputeChecksum(s) != s.Checksum))
                {
                    throw new InvalidDataException($"Checksum of section {section.Guid} does not match its data");
                }
            }
        }
    }
}
