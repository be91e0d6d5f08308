// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Data;

namespace Minoza.BusinessCore.Data.Buffer
{
    /// <summary>
    /// Reads a two-dimensional buffer of C-scan data.
    /// </summary>
    public interface ICScanDataBufferReader
    {
        /// <summary>Gets the X axis of the buffer.</summary>
        IReadOnlyDiscreteAxis XAxis { get; }

        /// <summary>Gets the Y axis of the buffer.</summary>
        IReadOnlyDiscreteAxis YAxis { get; }

        /// <summary>Gets what the data measure.</summary>
        DataType DataType { get; }

        /// <summary>Gets whether the buffer compresses its X axis.</summary>
        bool IsCompressedOnX { get; }

        /// <summary>Gets whether the buffer compresses its Y axis.</summary>
        bool IsCompressedOnY { get; }

        /// <summary>Gets whether the buffer scrolls along its X axis.</summary>
        bool IsScrollable { get; }

        /// <summary>
        /// Reads the data of a range of cells.
        /// </summary>
        /// <param name="firstX">The first cell on the X axis.</param>
        /// <param name="lastX">The last cell on the X axis.</param>
        /// <param name="firstY">The first cell on the Y axis.</param>
        /// <param name="lastY">The last cell on the Y axis.</param>
        /// <returns>The data of the written cells of the range.</returns>
        IEnumerable<ITwoDimensionalPositionedCScanData> ReadRange(int firstX, int lastX, int firstY, int lastY);
    }
}
