// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.MemoryZone
{
    /// <summary>
    /// A run of items inside an array owned by a <see cref="MemoryAllocator{T}"/>.
    /// </summary>
    internal class MemoryZone<T> : IMemoryZone<T> where T : struct
    {
        internal MemoryZone(T[] array, int offset, int capacity, int count)
        {
            Array = array;
            Offset = offset;
            Capacity = capacity;
            Count = count;
        }

        internal T[] Array { get; }

        internal int Offset { get; }

        public int Count { get; }

        public int Capacity { get; }

        public T this[int index]
        {
            get => Array[Offset + RequireIndex(index)];
            set => Array[Offset + RequireIndex(index)] = value;
        }

        public Span<T> Memory => new Span<T>(Array, Offset, Capacity);

        public void Fill(T value)
        {
            for (int i = 0; i < Count; i++)
            {
                Array[Offset + i] = value;
            }
        }

        public void CopyFrom(IReadOnlyMemoryZone<T> source)
        {
            var length = System.Math.Min(Capacity, source.Capacity);
            if (source is MemoryZone<T> zone)
            {
                System.Array.Copy(zone.Array, zone.Offset, Array, Offset, length);
                return;
            }
            for (int i = 0; i < length; i++)
            {
                Array[Offset + i] = source[i];
            }
        }

        private int RequireIndex(int index)
        {
            if (index < 0 || index >= Capacity)
            {
                throw new IndexOutOfRangeException($"Index {index} outside a zone of capacity {Capacity}");
            }
            return index;
        }
    }
}
