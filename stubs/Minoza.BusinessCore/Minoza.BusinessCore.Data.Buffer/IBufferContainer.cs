// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Data.Buffer
{
    /// <summary>
    /// The buffers the pipeline publishes to a buffer handler, by group data identifier.
    /// </summary>
    public interface IBufferContainer
    {
        /// <summary>Gets the total focusing method side view buffers.</summary>
        IReadOnlyDictionary<int, ICScanDataBufferDirtyReader> TotalFocusingMethodSideScanBuffers { get; }

        /// <summary>Gets the total focusing method top view buffers.</summary>
        IReadOnlyDictionary<int, ICScanDataBufferDirtyReader> TotalFocusingMethodTopScanBuffers { get; }
    }
}
