using System;
using OlyBuffer=Minoza.BusinessCore.Data.Buffer;

namespace Minoza.Model.Layout.Data.Buffer
{
    /// <summary>
    /// Interface that wires the two-dimensional data buffer writer along with possible notification of palette updates.
    /// This buffer is  the source for a main plot with zooming and panning capabilities, instantiated by the factory
    ///  <see cref="ITwoDimensionalDataBufferFactory"/>.
    /// </summary>
    interface ITwoDimensionalDataBufferWriter : ITwoDimensionalCycleWithPaletteAndStatus, IBufferStatistics, IDisposable
    {
        /// <summary>
        /// Implementation has no specific reason to listen here. <see cref="ITwoDimensionalDataBufferReader"/> sufficiently provides resize
        /// events for a main plot.
        /// </summary>
        event Action CompressionChanged;

        /// <summary>
        /// Compression is reported per axis, so one axis can be compressed while the other is not.
        /// </summary>
        bool IsXAxisCompressed { get; }
        bool IsYAxisCompressed { get; }

        int RowCount { get; }
        int ColumnCount { get; }

        int WindowRowCount { get; }
        int WindowColumnCount { get; }

        /// <summary>
        /// Both this and Resize take columns first, then rows, the reverse of the RowCount and
        /// ColumnCount declaration order.
        /// </summary>
        bool IsSizeSame(int columns, int rows);

        void Resize(int columns, int rows);

        void Clear();

        /// <summary>
        /// Sets both column and row properties.
        /// </summary>
        /// <param name="columnStart">The new column start in pixels.</param>
        /// <param name="columnRange">The new column range in pixels.</param>
        /// <param name="rowStart">The new row start in pixels.</param>
        /// <param name="rowRange">The new row range in pixels.</param>
        void SetDestinationDataWindow(double columnStart, double columnRange, double rowStart, double rowRange);

        /// <summary>
        /// Sets the column properties of the destination data window.
        /// </summary>
        /// <param name="columnStart">The new column start in pixels.</param>
        /// <param name="columnRange">The new column range in pixels.</param>
        void SetDestinationDataX(double columnStart, double columnRange);

        /// <summary>
        /// Sets the row properties of the destination data window.
        /// </summary>
        /// <param name="rowStart">The new row start.</param>
        /// <param name="rowRange">The new row range.</param>
        void SetDestinationDataY(double rowStart, double rowRange);

        /// <summary>
        /// Resets the span indexes, thereby resetting the destination window. This call should be
        /// used when considering the buffer as an auscan.
        /// </summary>
        void ResetDestinationDataWindow();

        /// <summary>
        /// Takes a C-scan dirty reader rather than a full buffer; the parameter is the delta to
        /// write.
        /// </summary>
        void WriteDirty(OlyBuffer.ICScanDataBufferDirtyReader deltaReader);
    }
}
