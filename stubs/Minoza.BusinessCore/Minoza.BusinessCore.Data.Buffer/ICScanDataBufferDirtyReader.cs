// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Data.Buffer
{
    /// <summary>
    /// Reads what changed in a two-dimensional buffer of C-scan data since the last read.
    /// </summary>
    public interface ICScanDataBufferDirtyReader
    {
        /// <summary>Gets the reader of the whole buffer.</summary>
        ICScanDataBufferReader Reader { get; }

        /// <summary>Gets whether data changed since the last <see cref="ClearDirty"/>.</summary>
        bool IsDirty { get; }

        /// <summary>Gets by how many cells the buffer scrolled since the last <see cref="ClearDirty"/>.</summary>
        int ScrolledAmount { get; }

        /// <summary>
        /// Gets the data that changed since the last <see cref="ClearDirty"/>.
        /// </summary>
        /// <returns>The changed data.</returns>
        IEnumerable<ITwoDimensionalPositionedCScanData> GetChangedData();

        /// <summary>
        /// Forgets the changes read.
        /// </summary>
        void ClearDirty();
    }
}
