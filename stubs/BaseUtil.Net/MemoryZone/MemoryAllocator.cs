// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.MemoryZone
{
    /// <summary>
    /// Hands out consecutive zones of one array, so that zones allocated one after the other are adjacent.
    /// </summary>
    public class MemoryAllocator<T> where T : struct
    {
        private T[] _memory;
        private int _used;

        /// <summary>Creates an allocator of <paramref name="capacity"/> items.</summary>
        public MemoryAllocator(int capacity)
        {
            Resize(capacity);
        }

        /// <summary>Starts a new memory of <paramref name="capacity"/> items; zones already handed out keep theirs.</summary>
        public void Resize(int capacity)
        {
            _memory = new T[capacity];
            _used = 0;
        }

        /// <summary>Hands out a zone of <paramref name="capacity"/> items, all in use.</summary>
        public IMemoryZone<T> Allocate(int capacity)
        {
            return Allocate(capacity, capacity);
        }

        /// <summary>Hands out a zone of <paramref name="capacity"/> items, <paramref name="count"/> of them in use.</summary>
        public IMemoryZone<T> Allocate(int capacity, int count)
        {
            if (_used + capacity > _memory.Length)
            {
                // Not enough room left: continue in a new memory, large enough for this zone.
                Resize(System.Math.Max(capacity, _memory.Length));
            }
            var zone = new MemoryZone<T>(_memory, _used, capacity, count);
            _used += capacity;
            return zone;
        }
    }
}
