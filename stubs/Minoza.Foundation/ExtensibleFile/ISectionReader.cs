// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System;
using System.IO;

namespace Minoza.Foundation.ExtensibleFile
{
    /// <summary>
    /// Reads a section of an extensible file from a cursor.
    /// </summary>
    public interface ISectionReader : IDisposable
    {
        /// <summary>Cursor, in bytes from the start of the section.</summary>
        long Position { get; }

        /// <summary>Size of the records read or written, in bytes (a hint to cache them).</summary>
        int AllocationGranularity { get; set; }

        /// <summary>Moves the cursor.</summary>
        void Seek(long offset, SeekOrigin origin);

        /// <summary>Reads a value.</summary>
        void Read<T>(ref T value) where T : struct;

        /// <summary>Reads <paramref name="count"/> values into <paramref name="array"/>.</summary>
        void Read<T>(T[] array, int offset, int count) where T : struct;

        /// <summary>Reads values into <paramref name="values"/>.</summary>
        void Read<T>(Span<T> values) where T : struct;

        /// <summary>Reads an int.</summary>
        int ReadInt();

        /// <summary>Reads an unsigned int.</summary>
        uint ReadUnsignedInt();

        /// <summary>Reads all the data of the section.</summary>
        byte[] ReadAllBytes();

        /// <summary>Raw32 checksum of the data of the section.</summary>
        uint ComputeCrcOnData();
    }
}
