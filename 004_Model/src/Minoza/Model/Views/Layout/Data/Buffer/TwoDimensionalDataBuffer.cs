/*
 * Maps a source two-dimensional C-scan data set onto a grid of display columns, each column
 * holding a palette index and a status per row. The column and row axis helpers track the visible
 * window and whether each axis needs compression. Every size or window change goes through
 * UpdateCompressionSettings, which picks the write strategy, rebuilds all columns and raises
 * CompressionChanged when an axis changed mode. WriteDirty calls the chosen strategy. The
 * uncompressed path copies each visible changed sample into its cell, and the compressed path
 * reduces each dirty source block to one value with the comparer. Both paths first rotate the
 * columns when the source has scrolled.
 */
namespace Minoza.Model.Layout.Data.Buffer
{
    using System;
    using System.Collections.Generic;
    using BaseUtil.Net.Data;
    using System.Linq;
    using BaseUtil.Net.Disposable;
    using BaseUtil.Net.Extensions;
    using BusinessCore.Data;
    using BusinessCore.Data.Buffer;
    using Buffer = BusinessCore.Data.Buffer;

    internal sealed class TwoDimensionalDataBuffer 
        : ITwoDimensionalDataBufferWriter
        , ITwoDimensionalCycleWithPaletteAndStatus
        , IBufferStatistics
        , IDisposable
    {
        /// <summary>
        /// Holds both axis helpers so that Dispose releases them together.
        /// </summary>
        private readonly DisposableComposite _disposables;
        private readonly BufferStatisticCalculator _statisticCalculator;
        private readonly TwoDimensionalBufferColumnAxis _columnAxis;
        private readonly TwoDimensionalBufferAxis _rowAxis;
        /// <summary>
        /// Decides which sample wins a compressed block: the sample that compares greatest is kept.
        /// </summary>
        private readonly IComparer<CScanData> _dataComparer;

        /// <summary>
        /// One entry per display column, in picture order from left to right. AllocateColumns
        /// rebuilds this list, and RotateLeftIfNeeded reorders it in place.
        /// </summary>
        private readonly List<TwoDimensionalLineWithPaletteAndStatus> _dataColumns;

        private IDataPaletteConverter _paletteConverter;
        /// <summary>
        /// Assigned only by UpdateCompressionSettings, so WriteDirty depends on the constructor
        /// having called that method.
        /// </summary>
        private WriteHandler _writeHandler;

        public event Action CompressionChanged;

        public int ColumnCount => _columnAxis.Count;

        public int RowCount => _rowAxis.Count;

        public int WindowColumnCount => _columnAxis.WindowCount;
        
        public int WindowRowCount => _rowAxis.WindowCount;

        public IReadOnlyList<ITwoDimensionalLineWithPaletteAndStatus> Lines => _dataColumns;

        public IAxis XAxis => _columnAxis.Axis;

        public IAxis YAxis => _rowAxis.Axis;

        public IReadOnlyAxis WindowXAxis => _columnAxis.WindowAxis;

        public IReadOnlyAxis WindowYAxis => _rowAxis.WindowAxis;

        public bool IsXAxisCompressed => _columnAxis.IsAxisCompressed;

        public bool IsYAxisCompressed => _rowAxis.IsAxisCompressed;

        /// <summary>
        /// When true, Dispose also disposes the palette converter and drops the reference to it.
        /// The factory sets this flag because it creates the converter for the buffer.
        /// </summary>
        public bool AutoDisposePaletteConverter { get; set; }

        /// <summary>
        /// Targets the whole source column axis by passing its own Start and End as the targeted
        /// column bounds.
        /// </summary>
        [Obsolete("Don't want to change all tests as parallel there is WIP in tests. " +
                  "https://tracker.example:8443/browse/FREEDOM-17277")]
        public TwoDimensionalDataBuffer(IReadOnlyDiscreteAxis sourceColumnAxis,
            int targetedColumnSize,
            IReadOnlyDiscreteAxis sourceRowAxis,
            int targetedRowSize,
            IComparer<CScanData> dataComparer,
            IDataPaletteConverter dataPaletteConverter)
            :this(sourceColumnAxis, sourceColumnAxis.Start, sourceColumnAxis.End,
                targetedColumnSize, sourceRowAxis, targetedRowSize, dataComparer, dataPaletteConverter) 
        {
        }

        /// <summary>
        /// Records which destination columns and rows a compressed write touched, with the source
        /// index range behind each one. The same instance is refreshed on every compressed write.
        /// </summary>
        private readonly UniqueDirtyIndexMatches _changedIndexMatches = new UniqueDirtyIndexMatches();
        
        public TwoDimensionalDataBuffer(IReadOnlyDiscreteAxis sourceColumnAxis,
            double targetedColumnStart, double targetedColumnEnd,
            int targetedColumnSize,
            IReadOnlyDiscreteAxis sourceRowAxis,
            int targetedRowSize,
            IComparer<CScanData> dataComparer,
            IDataPaletteConverter dataPaletteConverter)
        {
            _dataComparer = dataComparer;
            _paletteConverter = dataPaletteConverter;
            _disposables = new DisposableComposite();
            var columnAxis = new TwoDimensionalBufferColumnAxis(sourceColumnAxis,
                targetedColumnStart, targetedColumnEnd, targetedColumnSize);
            _columnAxis = columnAxis;
            _disposables.Add(_columnAxis);
            var rowAxis = new TwoDimensionalBufferAxis(sourceRowAxis,
                targetedRowSize);
            _rowAxis = rowAxis;
            _disposables.Add(_rowAxis);
            // The capacity is only a hint; AllocateColumns sizes the list from the cached absolute
            // column positions.
            _dataColumns = new List<TwoDimensionalLineWithPaletteAndStatus>(WindowColumnCount);
            // Nothing changes between these reads and the reads inside UpdateCompressionSettings,
            // so the constructor picks a write handler and allocates columns without raising
            // CompressionChanged.
            var wasColumnsCompressed = _columnAxis.GetIsCompressed();
            var wereRowsCompressed = _rowAxis.GetIsCompressed();
            UpdateCompressionSettings(wasColumnsCompressed, wereRowsCompressed);
            _statisticCalculator = new BufferStatisticCalculator();
        }

        public bool IsSizeSame(int columns, int rows)
        {
            // Returns true only when both axes already have the requested sizes.
            return _columnAxis.IsSizeSame(columns) && _rowAxis.IsSizeSame(rows);
        }

        public void Resize(int columns, int rows)
        {
            // The compression flags are captured before resizing so that UpdateCompressionSettings
            // can detect a change of mode. Columns are rebuilt only when at least one axis
            // actually changed size.
            var wasColumnsCompressed = _columnAxis.GetIsCompressed();
            var wereRowsCompressed = _rowAxis.GetIsCompressed();
            var wasColumnsResized = _columnAxis.Resize(columns);
            var wasRowsResized = _rowAxis.Resize(rows);
            if (wasColumnsResized || wasRowsResized)
            {
                UpdateCompressionSettings(wasColumnsCompressed, wereRowsCompressed);
            }
        }

        public void Clear()
        {
            // Resets every cell to palette index 0 with a cleared status. Neither the columns nor
            // the axes are reallocated.
            foreach (var line in _dataColumns)
            {
                line.Clear();
            }
        }
        
        public void SetDestinationDataWindow(double columnStart, double columnRange,
            double rowStart, double rowRange)
        {
            // Same pattern as Resize. The columns are rebuilt only if either axis reports that its
            // window changed.
            var wereColumnsCompressed = _columnAxis.GetIsCompressed();
            var wereRowsCompressed = _rowAxis.GetIsCompressed();
            var wasColumnsWindowUpdated = _columnAxis.SetDestinationDataWindow(columnStart, columnRange);
            var wasRowsWindowUpdated = _rowAxis.SetDestinationDataWindow(rowStart, rowRange);
            if (wasColumnsWindowUpdated || wasRowsWindowUpdated)
            {
                UpdateCompressionSettings(wereColumnsCompressed, wereRowsCompressed);
            }
        }

        public void SetDestinationDataX(double columnStart, double columnRange)
        {
            // Only the column window changes here. The row flag is still captured because
            // UpdateCompressionSettings compares both axes.
            var wereColumnsCompressed = _columnAxis.GetIsCompressed();
            var wereRowsCompressed = _rowAxis.GetIsCompressed();
            var wasColumnsWindowUpdated = _columnAxis.SetDestinationDataWindow(columnStart, columnRange);
            if (wasColumnsWindowUpdated)
            {
                UpdateCompressionSettings(wereColumnsCompressed, wereRowsCompressed);
            }
        }

        public void SetDestinationDataY(double rowStart, double rowRange)
        {
            var wereColumnsCompressed = _columnAxis.GetIsCompressed();
            var wereRowsCompressed = _rowAxis.GetIsCompressed();
            var wasRowsWindowUpdated = _rowAxis.SetDestinationDataWindow(rowStart, rowRange);
            if (wasRowsWindowUpdated)
            {
                UpdateCompressionSettings(wereColumnsCompressed, wereRowsCompressed);
            }
        }

        public void ResetDestinationDataWindow()
        {
            var wereColumnsCompressed = _columnAxis.GetIsCompressed();
            var wereRowsCompressed = _rowAxis.GetIsCompressed();
            var wasColumnsResetted = _columnAxis.ResetDestinationDataWindow();
            var wasRowsResetted = _rowAxis.ResetDestinationDataWindow();
            if (wasColumnsResetted || wasRowsResetted)
            {
                UpdateCompressionSettings(wereColumnsCompressed, wereRowsCompressed);
            }
        }

        public void Dispose()
        {
            // The axes are always disposed. The converter is disposed only when
            // AutoDisposePaletteConverter is set, and nulling it makes a second Dispose skip it.
            _disposables.Dispose();

            if (AutoDisposePaletteConverter)
            {
                _paletteConverter?.Dispose();
                _paletteConverter = null;
            }
        }

        public int GetAndClearUpdateRateCount()
        {
            return _statisticCalculator.GetAndClearUpdateRateCount();
        }

        public int GetAndClearWrittenDataCount()
        {
            return _statisticCalculator.GetAndClearWrittenDataCount();
        }

        public int GetAndClearReadDataCount()
        {
            return _statisticCalculator.GetAndClearReadDataCount();
        }

        public void WriteDirty(Buffer.ICScanDataBufferDirtyReader deltaReader)
        {
            // Runs whichever strategy the last UpdateCompressionSettings installed.
            _writeHandler(deltaReader);
        }

        /// <summary>
        /// Compression is all or nothing: if either axis needs it, both axes are told to compress
        /// and the compressed writer is used. The columns are always reallocated, so data written
        /// earlier is lost even when the mode stays the same.
        /// </summary>
        private void UpdateCompressionSettings(bool wereColumnsCompressed, bool wereRowsCompressed)
        {
            var isColumnsCompressed = _columnAxis.GetIsCompressed();
            var isRowsCompressed = _rowAxis.GetIsCompressed();
            var isCompressed = isColumnsCompressed || isRowsCompressed;
            _columnAxis.UpdateCompressionSettings(isCompressed);
            _rowAxis.UpdateCompressionSettings(isCompressed);
            if (isCompressed)
            {
                InitializeCompressionWriteHandler();
            }
            else
            {
                InitializeNoCompressionWriteHandler();
            }

            AllocateColumns();

            // Compares each axis's own flag with its earlier value rather than the combined mode.
            // For example, columns switching to compressed while rows were already compressed
            // still raise the event, even though the write handler stays compressed.
            var hasCompressionChanged = wereColumnsCompressed != isColumnsCompressed || wereRowsCompressed != isRowsCompressed;
            if (!hasCompressionChanged)
            {
                return;
            }

            CompressionChanged?.Invoke();
        }

        private delegate void WriteHandler(Buffer.ICScanDataBufferDirtyReader dirtyReader);

        private void InitializeCompressionWriteHandler()
        {
            _writeHandler = CompressedWrite;
        }

        private void InitializeNoCompressionWriteHandler()
        {
            _writeHandler = UncompressedWrite;
        }

        /// <summary>
        /// Each changed sample inside both visible index ranges is written at its offset from the
        /// window start. For example, with the visible X range starting at 100, source column 105
        /// goes into display column 5. Samples outside either range are skipped.
        /// </summary>
        private void UncompressedWrite(Buffer.ICScanDataBufferDirtyReader dirtyReader)
        {
            RotateLeftIfNeeded(dirtyReader);
            // Starting at int.MaxValue makes the first written column count. Later, a count is
            // added each time the column changes between consecutive samples, so it equals the
            // number of distinct columns only when each column's samples arrive together.
            var lastWrittenIndex = int.MaxValue;
            var countWritten = 0;
            var visibleXIndexRange = _columnAxis.WindowBusinessIndexRange;
            var visibleYIndexRange = _rowAxis.WindowBusinessIndexRange;
            foreach (var changedData in dirtyReader.GetChangedData())
            {
                var xIndex = changedData.IndexOnXAxis;
                if (!visibleXIndexRange.Contains(xIndex))
                    continue;

                var yIndex = changedData.IndexOnYAxis;
                if (!visibleYIndexRange.Contains(yIndex))
                    continue;

                var pictureXIndex = xIndex - visibleXIndexRange.First;
                var pictureYIndex = yIndex - visibleYIndexRange.First;
                _dataColumns[pictureXIndex].WriteAt(pictureYIndex, changedData.Data.ToData());

                if (lastWrittenIndex != pictureXIndex)
                {
                    lastWrittenIndex = pictureXIndex;
                    countWritten++;
                }
            }
            _statisticCalculator.AddWrittenDataCount(countWritten);
        }

        private void CompressedWrite(Buffer.ICScanDataBufferDirtyReader dirtyReader)
        {
            // Dirty matches are computed from the changed data before any rotation. Each dirty
            // column is then rebuilt from the full reader rather than from the changed samples
            // alone.
            var changedData = dirtyReader.GetChangedData();
            _changedIndexMatches.Update(changedData, 
                _columnAxis.WindowBusinessIndexRange, _columnAxis.IndexLookUpTable, 
                _rowAxis.WindowBusinessIndexRange, _rowAxis.IndexLookUpTable);

            RotateLeftIfNeeded(dirtyReader);
            Update(dirtyReader.Reader);
        }

        private void Update(ICScanDataBufferReader reader)
        {
            var dirtyColumnCount = 0;
            // The written-data statistic counts dirty columns, not individual cells.
            foreach (var dirtyColumn in _changedIndexMatches.DirtyColumns)
            {
                UpdateColumn(reader, dirtyColumn);
                dirtyColumnCount++;
            }
            _statisticCalculator.AddWrittenDataCount(dirtyColumnCount);
        }

        /// <summary>
        /// For every dirty row of this dirty column, reads the source block from the First to the
        /// Last index of both source ranges. The block is reduced to one value and written at the
        /// destination cell.
        /// </summary>
        private void UpdateColumn(ICScanDataBufferReader reader, IReadOnlyLookUpTableIndexMatch changedIndexMatch)
        {
            var columnIndexMatch = changedIndexMatch.Destination;
            var columnSourceRange = changedIndexMatch.SourceRange;
            var columnStart = columnSourceRange.First;
            var columnEnd = columnSourceRange.Last;
            foreach (var row in _changedIndexMatches.DirtyRows)
            {
                var rowIndexMatch = row.Destination;
                var rowSourceRange = row.SourceRange;
                var rowStart = rowSourceRange.First;
                var rowEnd = rowSourceRange.Last;
                var scoped = reader.ReadRange(columnStart, columnEnd, rowStart, rowEnd);
                var compressedResult = Compress(scoped);
                _dataColumns[columnIndexMatch].WriteAt(rowIndexMatch, compressedResult);
            }
        }

        /// <summary>
        /// Keeps the first sample and replaces it only when the current result compares less than
        /// the next one, so ties keep the earlier sample. An empty block throws.
        /// </summary>
        private CScanData Compress(IEnumerable<ITwoDimensionalPositionedCScanData> twoDimensionalPositionedCScanDataCollection)
        {
            using (var enumerator = twoDimensionalPositionedCScanDataCollection.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                {
                    throw new InvalidOperationException("Cannot calculate the compressed result of an empty enumerator.");
                }

                var result = enumerator.Current.Data.ToData();
                while (enumerator.MoveNext())
                {
                    var data = enumerator.Current.Data.ToData();
                    if (_dataComparer.Compare(result, data) < 0)
                    {
                        result = data;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Does nothing for non-scrollable readers. Otherwise the list is rotated left by
        /// ScrolledAmount modulo the column count, and a zero or negative remainder leaves it as
        /// is.
        /// </summary>
        private void RotateLeftIfNeeded(Buffer.ICScanDataBufferDirtyReader reader)
        {
            if (!reader.Reader.IsScrollable)
            {
                return;
            }

            var rotationNeeded = reader.ScrolledAmount;
            var dataColumnsCount = _dataColumns.Count;
            rotationNeeded = rotationNeeded % dataColumnsCount;
            if (rotationNeeded <= 0)
            {
                return;
            }

            // The three reversals rotate the list left. For 5 columns scrolled by 2, [a b c d e]
            // becomes [b a c d e], then [b a e d c], then [c d e a b]. The columns that scrolled
            // off move to the end to be reused.
            _dataColumns.Reverse(0, rotationNeeded);
            _dataColumns.Reverse(rotationNeeded, dataColumnsCount - rotationNeeded);
            _dataColumns.Reverse();

            // Slots keep their cached X positions, so every moved column receives the position of
            // its new slot.
            UpdateColumnAbsoluteXPosition();
        }

        private void UpdateColumnAbsoluteXPosition()
        {
            for (int i = 0, length = _dataColumns.Count; i < length; i++)
            {
                _dataColumns[i].SetAbsoluteXPosition(_columnAxis.AbsolutePositionsCache[i]);
            }
        }

        /// <summary>
        /// Rebuilds the column list from scratch. There is one column per cached absolute X
        /// position, each spanning the aligned row window with WindowCount points. Ids are the list
        /// indices at allocation, so after a rotation an Id no longer matches the column's
        /// position.
        /// </summary>
        private void AllocateColumns()
        {           
            _dataColumns.Clear();
            var columnsCount = _columnAxis.AbsolutePositionsCache.Count;
            var absoluteStartY = (float)_rowAxis.WindowAlignedOnDataAxis.Start;
            var absoluteEndY = (float)_rowAxis.WindowAlignedOnDataAxis.End;
            var rowsCount = _rowAxis.WindowCount;
            for (var i = 0; i < columnsCount; i++)
            {
                var startX = _columnAxis.AbsolutePositionsCache[i];
                var twoDimensionalLineWithPaletteAndStatus = new TwoDimensionalLineWithPaletteAndStatus(i, _paletteConverter, absoluteStartY, absoluteEndY, rowsCount, startX);
                _dataColumns.Add(twoDimensionalLineWithPaletteAndStatus);
            }
        }
    }
}
