namespace Minoza.DataComponent
{
    /// <summary>
    /// Pool of display buffers: a buffer is acquired by an owner and released back to the pool.
    /// </summary>
    public interface IGpuBufferAllocator
    {
        /// <summary>Takes an available buffer for <paramref name="owner"/>; null when none is left.</summary>
        IGpuBufferData Acquire(string owner);

        /// <summary>Gives a buffer in use back to the pool.</summary>
        void Release(IGpuBufferData buffer);
    }
}
