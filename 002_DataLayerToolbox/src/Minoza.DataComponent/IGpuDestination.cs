using System;

namespace Minoza.DataComponent
{
    /// <summary>
    /// The display's GPU buffers that the data pipeline fills, by group and kind of data; disposing it releases them.
    /// </summary>
    public interface IGpuDestination : IDisposable
    {
        /// <summary>Empties the buffers of <paramref name="type"/> of the given groups.</summary>
        void Clear(uint[] groupIds, GpuDataType type);
    }
}
