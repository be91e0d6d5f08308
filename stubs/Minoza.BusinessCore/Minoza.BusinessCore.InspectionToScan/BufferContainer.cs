// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Data.Buffer;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// The buffers of a data configuration, by group data identifier.
    /// </summary>
    public sealed class BufferContainer : IBufferContainer
    {
        /// <summary>Gets the total focusing method side view buffers.</summary>
        public Dictionary<int, ICScanDataBufferDirtyReader> SideScanBuffers { get; } = new Dictionary<int, ICScanDataBufferDirtyReader>();

        /// <summary>Gets the total focusing method top view buffers.</summary>
        public Dictionary<int, ICScanDataBufferDirtyReader> TopScanBuffers { get; } = new Dictionary<int, ICScanDataBufferDirtyReader>();

        /// <inheritdoc />
        public IReadOnlyDictionary<int, ICScanDataBufferDirtyReader> TotalFocusingMethodSideScanBuffers => SideScanBuffers;

        /// <inheritdoc />
        public IReadOnlyDictionary<int, ICScanDataBufferDirtyReader> TotalFocusingMethodTopScanBuffers => TopScanBuffers;
    }
}
