using System;

namespace Minoza.DataComponent
{
    /// <summary>
    /// The display's GPU buffers that the data pipeline fills, by group and kind of data; disposing it releases them.
    /// </summary>
    public interface IGpuDestination : IDisposable
    {
        /// <summary>
        /// Takes a buffer of display data the data pipeline filled for a bunch of cycles (the C-scan and B-scan lines of the groups
        /// whose scans draw here); the destination recycles it once drawn.
        /// </summary>
        void Push(IGpuBufferData buffer);

        /// <summary>Empties the buffers of <paramref name="type"/> of the given groups.</summary>
        void Clear(uint[] groupIds, GpuDataType type);
    }
}
