// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System;

namespace Minoza.Foundation.ExtensibleFile
{
    /// <summary>
    /// Writes (and reads) a section of an extensible file at a cursor.
    /// </summary>
    public interface ISectionWriter : ISectionReader
    {
        /// <summary>Writes a value.</summary>
        void Write<T>(ref T value) where T : struct;

        /// <summary>Writes a value.</summary>
        void Write<T>(T value) where T : struct;

        /// <summary>Writes <paramref name="count"/> values of <paramref name="array"/>.</summary>
        void Write<T>(T[] array, int offset, int count) where T : struct;

        /// <summary>Writes <paramref name="values"/>.</summary>
        void Write<T>(Span<T> values) where T : struct;

        /// <summary>Empties the section.</summary>
        void Clear();

        /// <summary>Pushes what was written to the file.</summary>
        void Flush();
    }
}
