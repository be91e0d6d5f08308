/*
 * Feeds two-dimensional history data from a business buffer container into a resizable, zoomable
 * buffer writer, and notifies subscribed cycle handlers after each write. Callers construct it and
 * call Initialize once with the group accessor, percentage mode, reader lookup, horizontal and
 * vertical zoom/pan, compression flags and scan limits. They then push containers through
 * WriteData, and UnInitialize or Dispose releases the writer and the subscriptions. WriteData
 * finds the dirty reader for the group, recreates or resizes the writer as the source axes, target
 * size or zoom/pan require, copies the dirty data and calls every handler. Zoom/pan events only
 * store pending snapshots, which the next resize applies, and one lock guards the shared state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data.Buffer;
using Minoza.Model.Data;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Data.Buffer;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Zoom;
using BaseUtil.Net.Data;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// Lifetime is Initialize, any number of writes, then UnInitialize; Dispose does nothing unless
    /// the instance is initialized.
    /// </summary>
    [SuppressMessage("CLean code", "S3881:IDisposable should be implemented correctly", Justification = "No resources to dispose here")]
    internal sealed class HistoryViewPipelineAdapter : IClearableData, IDisposable
    {
        #region Fields

        /// <summary>
        /// CreateBuffer takes this lock again while WriteData or InitializeTargetSize already holds
        /// it on the same thread, which works because C# locks are reentrant.
        /// </summary>
        private readonly object _dataAccessLock;
        /// <summary>
        /// Every handler is called with the writer after each successful write.
        /// </summary>
        private readonly List<TwoDimensionalCycleWithPaletteAndStatusHandler> _cycleHandlers;

        private IGroupDataAccessor _groupDataAccessor;
        private ITwoDimensionalDataBufferFactory _twoDimensionalDataBufferFactory;
        private IValueProperty<double> _percentageMode;
        private ICompression _compression;
        private Func<IBufferContainer, IReadOnlyDictionary<int, ICScanDataBufferDirtyReader>> _bufferCollectionAccessor;

        /// <summary>
        /// Scan limits in their own unit; CreateBuffer converts their start and end into the source
        /// X axis unit for the writer.
        /// </summary>
        private IReadOnlyDiscreteAxis _scanAxisLimits;
        /// <summary>
        /// Built from the scan limits and used as the unzoomed X axis when the destination window
        /// is computed.
        /// </summary>
        private UnitConvertibleDiscreteAxis _convertedScanAxisLimits;
        /// <summary>
        /// Requested output size per axis. Zero, or any value at least as large as the source
        /// count, means the source count is used.
        /// </summary>
        private int _targetXSize;
        private int _targetYSize;

        private ITwoDimensionalDataBufferWriter _twoDimensionalBufferWriter;
        private IBufferContainer _bufferContainer;
        /// <summary>
        /// Source axis start, end and resolution captured when the writer was last created; any
        /// approximate mismatch with a new buffer forces a new writer.
        /// </summary>
        private double _sourceXAxisStart;
        private double _sourceXAxisEnd;
        private double _sourceXAxisResolution;
        private double _sourceYAxisStart;
        private double _sourceYAxisEnd;
        private double _sourceYAxisResolution;

        private IReadOnlyZoomPan _horizontalZoomPan;
        private IReadOnlyZoomPan _verticalZoomPan;

        private bool _isInitialized;
        /// <summary>
        /// Pending zoom/pan snapshots set by the event handlers; the next ResizeBuffer moves them
        /// into the current values and resets them to null.
        /// </summary>
        private ZoomPanData? _dirtyXZoomPanFactors;
        private ZoomPanData? _dirtyYZoomPanFactors;
        private ZoomPanData _currentXZoomPanData;
        private ZoomPanData _currentYZoomPanData;

        /// <summary>
        /// Last compression flags reported by the business buffer; they are ORed with the writer's
        /// own flags and let republishing be skipped when nothing flipped.
        /// </summary>
        private bool _lastBusinessCompressionStatusX;
        private bool _lastBusinessCompressionStatusY;
        #endregion

        #region Public Methods

        public bool IsInitialized => _isInitialized;

        public HistoryViewPipelineAdapter()
        {
            _dataAccessLock = new ();
            _cycleHandlers = new ();
            // Until Initialize runs, the window is computed as unzoomed.
            _currentXZoomPanData = ZoomPanData.UnZommed;
            _currentYZoomPanData = ZoomPanData.UnZommed;
        }

        public void Initialize(IGroupDataAccessor groupDataAccessor, IValueProperty<double> percentageMode, Func<IBufferContainer, IReadOnlyDictionary<int, ICScanDataBufferDirtyReader>> bufferCollectionAccessor, IReadOnlyZoomPan horizontalZoomPan, IReadOnlyZoomPan verticalZoomPan, ICompression compression, IReadOnlyDiscreteAxis scanAxisLimits)
        {
            groupDataAccessor.ThrowIfNull(nameof(groupDataAccessor));
            percentageMode.ThrowIfNull(nameof(percentageMode));
            bufferCollectionAccessor.ThrowIfNull(nameof(bufferCollectionAccessor));
            horizontalZoomPan.ThrowIfNull(nameof(horizontalZoomPan));
            verticalZoomPan.ThrowIfNull(nameof(verticalZoomPan));
            compression.ThrowIfNull(nameof(compression));
            scanAxisLimits.ThrowIfNull(nameof(scanAxisLimits));

            // A second Initialize without an UnInitialize in between throws.
            EnsureNotInitialized();

            _horizontalZoomPan = horizontalZoomPan;
            _verticalZoomPan = verticalZoomPan;
            _scanAxisLimits = scanAxisLimits;
            _convertedScanAxisLimits = new UnitConvertibleDiscreteAxis(_scanAxisLimits, UnitType.DepthInM);
            // Subscribing before the snapshots below are taken means a change that arrives in
            // between still leaves a pending snapshot behind.
            SubscribeZoomEvents();

            lock (_dataAccessLock)
            {
                _groupDataAccessor = groupDataAccessor;
                _percentageMode = percentageMode;
                _bufferCollectionAccessor = bufferCollectionAccessor;
                _currentXZoomPanData = _horizontalZoomPan.ToData();
                _currentYZoomPanData = _verticalZoomPan.ToData();
                _compression = compression;
            }

            _isInitialized = true;
        }

        public void UnInitialize()
        {
            // Throws when the instance is not initialized; Dispose checks first, so it never
            // reaches this throw.
            EnsureInitialized();

            // The writer is nulled here, so the first write after a later Initialize goes through
            // CreateBuffer.
            DisposeCScanBufferWriter();
            UnsubscribeZoomEvents();

            lock (_dataAccessLock)
            {
                _groupDataAccessor = null;
                _twoDimensionalDataBufferFactory = null;
                _percentageMode = null;
                _bufferCollectionAccessor = null;
                _cycleHandlers.Clear();
            }

            _isInitialized = false;
        }

        /// <summary>
        /// Negative sizes throw; zero is accepted and falls back to the source axis size.
        /// </summary>
        public void InitializeTargetSize(int targetSizeX, int targetSizeY)
        {
            if (targetSizeX < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(targetSizeX), "Should be a positive value.");
            }

            if (targetSizeY < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(targetSizeY), "Should be a positive value.");
            }

            lock (_dataAccessLock)
            {
                _targetXSize = targetSizeX;
                _targetYSize = targetSizeY;

                // Before the first WriteData there is no container yet, so the sizes are only
                // stored and take effect on the next write.
                if (_bufferContainer == null)
                {
                    return;
                }

                var dirtyReader = GetDirtyReader();

                if (dirtyReader?.Reader == null)
                {
                    return;
                }

                // Applies the new sizes at once, without writing data or calling handlers.
                ResizeBuffer(dirtyReader);
            }
        }

        public void SubscribeCycleHandler(TwoDimensionalCycleWithPaletteAndStatusHandler cycleHandler)
        {
            lock (_dataAccessLock)
            {
                _cycleHandlers.Add(cycleHandler);
            }
        }

        public void UnsubscribeCycleHandler(TwoDimensionalCycleWithPaletteAndStatusHandler cycleHandler)
        {
            lock (_dataAccessLock)
            {
                _cycleHandlers.Remove(cycleHandler);
            }
        }

        public void SetGroupDataAccessor(IGroupDataAccessor groupDataAccessor)
        {
            if (groupDataAccessor == null)
            {
                throw new ArgumentNullException(nameof(groupDataAccessor));
            }

            // Changes which group ID GetDirtyReader looks up on later writes and resizes.
            _groupDataAccessor = groupDataAccessor;
        }

        public void ClearData()
        {
            lock (_dataAccessLock)
            {
                _twoDimensionalBufferWriter?.Clear();
            }
        }

        public void WriteData(IBufferContainer bufferContainer)
        {
            lock (_dataAccessLock)
            {
                // Stored before the early returns, so InitializeTargetSize can still resize from
                // the latest container.
                _bufferContainer = bufferContainer;

                // Without subscribers the reader keeps its dirty flag, so the data is written on a
                // later call once a handler exists.
                if (_cycleHandlers.Count == 0)
                {
                    return;
                }

                if (_groupDataAccessor == null || !_groupDataAccessor.IsInitialized)
                {
                    return;
                }

                var reader = GetDirtyReader();
                if (reader == null)
                {
                    return;
                }

                if (!reader.IsDirty)
                {
                    return;
                }

                // The writer must match the current axes, sizes and zoom before the dirty data is
                // copied into it.
                ResizeBuffer(reader);

                _twoDimensionalBufferWriter.WriteDirty(reader);

                // Cleared only after the copy, so the same region is not copied again on the next
                // cycle.
                reader.ClearDirty();

                // Handlers run while the lock is held and receive the writer itself.
                _cycleHandlers.ForEach(cycleHandler => cycleHandler.Invoke(_twoDimensionalBufferWriter));
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            if (!_isInitialized)
            {
                return;
            }

            UnInitialize();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns null when the reader lookup is unset (before Initialize or after UnInitialize)
        /// or when the container has no reader for the current group ID, since TryGetValue then
        /// leaves the out value null.
        /// </summary>
        private ICScanDataBufferDirtyReader GetDirtyReader()
        {
            if (_bufferCollectionAccessor == null)
            {
                return null;
            }

            _bufferCollectionAccessor(_bufferContainer).TryGetValue(_groupDataAccessor.GroupDataID, out var dirtyReader);

            return dirtyReader;
        }

        private void DisposeCScanBufferWriter()
        {
            if (_twoDimensionalBufferWriter != null)
            {
                // Unhooked before disposal, so the old writer cannot raise compression updates
                // afterwards.
                _twoDimensionalBufferWriter.CompressionChanged -= UpdateCompressionState;
                _twoDimensionalBufferWriter.Dispose();
                _twoDimensionalBufferWriter = null;
            }
        }

        /// <summary>
        /// Recreates the writer when there is none or when any source axis start, end or resolution
        /// has moved. Otherwise it only resizes to the valid sizes and, if a zoom/pan snapshot was
        /// pending, moves the window. Compression is refreshed in both cases.
        /// </summary>
        private void ResizeBuffer(ICScanDataBufferDirtyReader deltaReader)
        {
            var businessBuffer = deltaReader.Reader;

            var xAxis = businessBuffer.XAxis;
            var yAxis = businessBuffer.YAxis;

            var validXBufferSize = CalculateValidBufferSize(xAxis, _targetXSize);
            var validYBufferSize = CalculateValidBufferSize(yAxis, _targetYSize);

            // Pending snapshots are consumed before the branch. When the writer is recreated they
            // are still applied, because CreateBuffer sets the window from the current values.
            bool hasDirtyZoomPan = HandleDirtyZoomPanFactors();

            if (_twoDimensionalBufferWriter == null || AreAxisLimitsChanged(xAxis, yAxis))
            {
                CreateBuffer(xAxis, yAxis, validXBufferSize, validYBufferSize, businessBuffer.DataType);
            }
            else
            {
                if (!_twoDimensionalBufferWriter.IsSizeSame(validXBufferSize, validYBufferSize))
                {
                    _twoDimensionalBufferWriter.Resize(validXBufferSize, validYBufferSize);
                }

                if (hasDirtyZoomPan)
                {
                    ResizeBufferWindow(_convertedScanAxisLimits, xAxis, yAxis);
                }
            }

            UpdateCompressionStatus(businessBuffer);
        }

        private void UpdateCompressionStatus(ICScanDataBufferReader businessBuffer)
        {
            var hasDirtyStatusX = UpdateBusinessCompressionStatus(businessBuffer.IsCompressedOnX, ref _lastBusinessCompressionStatusX);
            var hasDirtyStatusY = UpdateBusinessCompressionStatus(businessBuffer.IsCompressedOnY, ref _lastBusinessCompressionStatusY);

            // Republishes only when a business flag has flipped; changes on the writer side arrive
            // through its CompressionChanged event.
            if (!hasDirtyStatusX && !hasDirtyStatusY)
            {
                return;
            }

            UpdateCompressionState();
        }

        private bool HandleDirtyZoomPanFactors()
        {
            var dirtyXZoomPanProperties = HandleDirtyZoomPanFactor(ref _dirtyXZoomPanFactors, ref _currentXZoomPanData);
            var dirtyYZoomPanProperties = HandleDirtyZoomPanFactor(ref _dirtyYZoomPanFactors, ref _currentYZoomPanData);

            return dirtyXZoomPanProperties || dirtyYZoomPanProperties;
        }

        /// <summary>
        /// Moves a pending snapshot into the current value and clears the pending slot. Returns
        /// whether anything was moved.
        /// </summary>
        private static bool HandleDirtyZoomPanFactor(ref ZoomPanData? dirtyData, ref ZoomPanData currentData)
        {
            if (!dirtyData.HasValue)
            {
                return false;
            }

            currentData = dirtyData.Value;
            dirtyData = null;

            return true;
        }

        private static bool UpdateBusinessCompressionStatus(bool businessStatus, ref bool lastStatus)
        {
            var hasDirtyStatus = lastStatus != businessStatus;
            lastStatus = businessStatus;

            return hasDirtyStatus;
        }

        /// <summary>
        /// The X window is zoomed from the converted scan limits and clipped to the source X axis,
        /// while the Y window uses the source Y axis as both the unzoomed and the clipping axis.
        /// The variables named windowEnd and yWindowEnd receive the range outputs of
        /// CalculateWindowLimits.
        /// </summary>
        private void ResizeBufferWindow(IReadOnlyDiscreteAxis xAxis, IReadOnlyDiscreteAxis sourceXAxis, IReadOnlyDiscreteAxis yAxis)
        {
            CalculateWindowLimits(xAxis, sourceXAxis, _currentXZoomPanData, out var windowStart, out double windowEnd);
            CalculateWindowLimits(yAxis, yAxis, _currentYZoomPanData, out var yWindowStart, out double yWindowEnd);

            _twoDimensionalBufferWriter.SetDestinationDataWindow(windowStart, windowEnd, yWindowStart, yWindowEnd);
        }

        /// <summary>
        /// Zooms the unzoomed limits, clips them to the source axis and returns a start and a
        /// non-negative range. Example: zoomed limits 20..60 on a source of 30..50 give start 30
        /// and range 20. Zoomed limits 60..80 on a source of 0..50 give start 60 and range max(-10,
        /// 0) = 0.
        /// </summary>
        private static void CalculateWindowLimits(IReadOnlyDiscreteAxis unZoomedAxis, IReadOnlyDiscreteAxis sourceAxis, ZoomPanData zoomPanData, out double windowStart, out double windowRange)
        {
            var unZoomedAxisStart = unZoomedAxis.Start;
            var unZoomedAxisEnd = unZoomedAxis.End;

            var zoomFactor = zoomPanData.ZoomFactor;
            var panFactor = zoomPanData.PanFactor;

            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(unZoomedAxisStart, unZoomedAxisEnd, zoomFactor, panFactor, out windowStart, out var windowEnd);

            windowStart = Math.Max(sourceAxis.Start, windowStart);
            windowEnd = Math.Min(sourceAxis.End, windowEnd);
            windowRange = Math.Max(windowEnd - windowStart, 0);
        }

        /// <summary>
        /// Never exceeds the source count. Example with a count of 1000: a target of 400 gives 400,
        /// while a target of 0 or 2000 gives 1000.
        /// </summary>
        private static int CalculateValidBufferSize(IReadOnlyDiscreteAxis businessAxis, int targetedSize)
        {
            var businessSize = businessAxis.Count;

            if (targetedSize <= 0 || targetedSize >= businessSize)
            {
                return businessSize;
            }

            return targetedSize;
        }

        private void CreateBuffer(IReadOnlyDiscreteAxis xAxis, IReadOnlyDiscreteAxis yAxis, int sizeX, int sizeY, BusinessCore.DataType dataType)
        {
            // Disposes and unhooks the previous writer before its field is replaced.
            DisposeCScanBufferWriter();

            lock (_dataAccessLock)
            {
                var xUnit = xAxis.Unit;
                var scanUnit = _scanAxisLimits.Unit;

                // Scan limits are converted into the X axis unit, so the writer receives them in
                // the same unit as its X axis.
                var convertedScanStart = UnitUtils.Convert(_scanAxisLimits.Start, scanUnit, xUnit);
                var convertedScanEnd = UnitUtils.Convert(_scanAxisLimits.End, scanUnit, xUnit);

                _twoDimensionalBufferWriter = _twoDimensionalDataBufferFactory.Create(xAxis, yAxis, convertedScanStart, convertedScanEnd, sizeX, sizeY, dataType, _percentageMode);

                // Recorded for AreAxisLimitsChanged to compare against on later writes.
                _sourceXAxisStart = xAxis.Start;
                _sourceXAxisEnd = xAxis.End;
                _sourceXAxisResolution = xAxis.Resolution;
                _sourceYAxisStart = yAxis.Start;
                _sourceYAxisEnd = yAxis.End;
                _sourceYAxisResolution = yAxis.Resolution;

                // Applies the current zoom/pan to the new writer and publishes its initial
                // compression state.
                ResizeBufferWindow(_convertedScanAxisLimits, xAxis, yAxis);
                UpdateCompressionState();
            }

            // Hooked once the writer exists; DisposeCScanBufferWriter removes this handler again.
            _twoDimensionalBufferWriter.CompressionChanged += UpdateCompressionState;
        }

        /// <summary>
        /// An axis is published as compressed when either the writer or the business buffer reports
        /// it. With no writer only the business flags count; for example a writer compressed on X
        /// only, plus business compression on Y, publishes true for both axes.
        /// </summary>
        private void UpdateCompressionState()
        {
            var xAxisCompressed = false;
            var yAxisCompressed = false;

            if (_twoDimensionalBufferWriter != null)
            {
                xAxisCompressed = _twoDimensionalBufferWriter.IsXAxisCompressed;
                yAxisCompressed = _twoDimensionalBufferWriter.IsYAxisCompressed;
            }

            var businessCompressedX = xAxisCompressed || _lastBusinessCompressionStatusX;
            var businessCompressedY = yAxisCompressed || _lastBusinessCompressionStatusY;

            _compression.IsActiveOnX.Value = businessCompressedX;
            _compression.IsActiveOnY.Value = businessCompressedY;
        }

        private bool AreAxisLimitsChanged(IReadOnlyDiscreteAxis xAxis, IReadOnlyDiscreteAxis yAxis)
        {
            // Any of the six values differing beyond approximate equality makes the caller
            // recreate the writer.
            return !Comparison.AreApproximatelyEqual(_sourceXAxisStart, xAxis.Start) ||
                   !Comparison.AreApproximatelyEqual(_sourceXAxisEnd, xAxis.End) ||
                   !Comparison.AreApproximatelyEqual(_sourceXAxisResolution, xAxis.Resolution) ||
                   !Comparison.AreApproximatelyEqual(_sourceYAxisStart, yAxis.Start) ||
                   !Comparison.AreApproximatelyEqual(_sourceYAxisEnd, yAxis.End) ||
                   !Comparison.AreApproximatelyEqual(_sourceYAxisResolution, yAxis.Resolution);
        }

        private void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException($"Instance is not initialized but should.");
            }
        }

        private void EnsureNotInitialized()
        {
            if (_isInitialized)
            {
                throw new InvalidOperationException($"Instance is initialized but should not.");
            }
        }

        #endregion

        #region Zoom management

        private void SubscribeZoomEvents()
        {
            _horizontalZoomPan.ZoomFactor.ValueChanged += OnHorizontalZoomPanFactorChanged;
            _horizontalZoomPan.PanFactor.ValueChanged += OnHorizontalZoomPanFactorChanged;
            _verticalZoomPan.ZoomFactor.ValueChanged += OnVerticalZoomPanFactorChanged;
            _verticalZoomPan.PanFactor.ValueChanged += OnVerticalZoomPanFactorChanged;
        }

        private void UnsubscribeZoomEvents()
        {
            _horizontalZoomPan.ZoomFactor.ValueChanged -= OnHorizontalZoomPanFactorChanged;
            _horizontalZoomPan.PanFactor.ValueChanged -= OnHorizontalZoomPanFactorChanged;
            _verticalZoomPan.ZoomFactor.ValueChanged -= OnVerticalZoomPanFactorChanged;
            _verticalZoomPan.PanFactor.ValueChanged -= OnVerticalZoomPanFactorChanged;
        }

        /// <summary>
        /// Stores a snapshot only; the buffer window is updated on the next ResizeBuffer, under the
        /// same lock.
        /// </summary>
        private void OnHorizontalZoomPanFactorChanged(object sender, EventArgs e)
        {
            lock (_dataAccessLock)
            {
                _dirtyXZoomPanFactors = _horizontalZoomPan.ToData();
            }
        }

        /// <summary>
        /// Same as the horizontal handler, but for the Y snapshot.
        /// </summary>
        private void OnVerticalZoomPanFactorChanged(object sender, EventArgs e)
        {
            lock (_dataAccessLock)
            {
                _dirtyYZoomPanFactors = _verticalZoomPan.ToData();
            }
        }

        #endregion
    }
}
