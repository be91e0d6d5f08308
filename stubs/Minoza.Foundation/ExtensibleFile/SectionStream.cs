// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Minoza.Foundation.ExtensibleFile
{
    /// <summary>
    /// A cursor on one section of an <see cref="ExtensibleFile"/>, reading its data and, for a writer, writing it.
    /// </summary>
    internal class SectionStream : ISectionWriter
    {
        private readonly ExtensibleFile _file;
        private readonly SectionHeader _section;
        private readonly bool _canWrite;

        internal SectionStream(ExtensibleFile file, SectionHeader section, bool canWrite)
        {
            _file = file;
            _section = section;
            _canWrite = canWrite;
        }

        public long Position { get; private set; }

        public int AllocationGranularity { get; set; }

        public void Seek(long offset, SeekOrigin origin)
        {
            long target = origin == SeekOrigin.Begin ? offset
                        : origin == SeekOrigin.Current ? Position + offset
                        : _section.DataSize + offset;
            if (target < 0 || target > _section.SectionCapacity)
            {
                throw new ArgumentOutOfRangeException(nameof(offset), $"{target} is outside section {_section.Guid}");
            }
            Position = target;
        }

        public void Read<T>(ref T value) where T : struct
        {
            var bytes = ReadBytes(Unsafe.SizeOf<T>());
            value = Unsafe.ReadUnaligned<T>(ref bytes[0]);
        }

        public void Read<T>(T[] array, int offset, int count) where T : struct
        {
            Read(new Span<T>(array, offset, count));
        }

        public void Read<T>(Span<T> values) where T : struct
        {
            var target = MemoryMarshal.AsBytes(values);
            if (target.Length > 0)
            {
                ReadBytes(target.Length).CopyTo(target);
            }
        }

        public int ReadInt()
        {
            int value = 0;
            Read(ref value);
            return value;
        }

        public uint ReadUnsignedInt()
        {
            uint value = 0;
            Read(ref value);
            return value;
        }

        public byte[] ReadAllBytes()
        {
            Position = 0;
            return ReadBytes((int)_section.DataSize);
        }

        public uint ComputeCrcOnData()
        {
            return _file.ComputeChecksum(_section);
        }

        public void Write<T>(ref T value) where T : struct
        {
            var bytes = new byte[Unsafe.SizeOf<T>()];
            Unsafe.WriteUnaligned(ref bytes[0], value);
            WriteBytes(bytes);
        }

        public void Write<T>(T value) where T : struct
        {
            Write(ref value);
        }

        public void Write<T>(T[] array, int offset, int count) where T : struct
        {
            Write(new Span<T>(array, offset, count));
        }

        public void Write<T>(Span<T> values) where T : struct
        {
            WriteBytes(MemoryMarshal.AsBytes(values).ToArray());
        }

        public void Clear()
        {
            RequireWriter();
            _section.DataSize = 0;
            Position = 0;
        }

        public void Flush()
        {
            _file.Flush();
        }

        public void Dispose()
        {
            if (_canWrite && _file.IsWritable)
            {
                _file.Flush();
            }
        }

        private byte[] ReadBytes(int count)
        {
            var bytes = new byte[count];
            _file.ReadAt(_section, Position, bytes, 0, count);
            Position += count;
            return bytes;
        }

        private void WriteBytes(byte[] bytes)
        {
            RequireWriter();
            if (bytes.Length == 0)
            {
                return;
            }
            _file.WriteAt(_section, Position, bytes, 0, bytes.Length);
            Position += bytes.Length;
        }

        private void RequireWriter()
        {
            if (!_canWrite)
            {
                throw new InvalidOperationException($"Section {_section.Guid} is open for reading only");
            }
        }
    }
}
