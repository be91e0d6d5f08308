/*
 * Keeps one axis of a two-dimensional buffer: a copied source sample axis, a destination axis over
 * the targeted limits, and a window axis inside it with the targeted number of cells. Each change
 * of window or size reruns the same chain in order: intersect the window with the source, snap
 * that intersection to source samples and count its samples and cells, rebuild the business index
 * range, then refresh the compression flag. Each step reads fields set by the one before it. The
 * axis is compressed when the aligned window holds more source samples than destination cells, and
 * UpdateCompressionSettings builds the index look-up table. TwoDimensionalBufferUtils exposes the
 * axes in the model unit.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net;
using BaseUtil.Net.Data;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Math;
using BaseUtil.Net.MemoryZone;
using BaseUtil.Net.Unit;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Data.Buffer {
    internal class TwoDimensionalBufferAxis : IDisposable {
        #region Fields

        protected IReadOnlyDiscreteAxis SourceAxis { get; }

        private readonly StandaloneAxis _destinationAxis;
        private readonly DiscreteAxis _destinationWindowAxis;
        /// <summary>
        /// Window snapped to source samples, kept in the source unit; WindowAlignedOnDataAxis is
        /// its model-unit view.
        /// </summary>
        private readonly StandaloneAxis _windowAlignedOnDataAxisSourceUnit;

        private DiscreteAxisPairIndexLookUpTable _indexLookUpTable;
        private int _targetedSize;

        /// <summary>
        /// Overlap of the destination window and the source axis, before it is snapped to samples.
        /// </summary>
        private double _windowIntersectionStart;
        private double _windowIntersectionEnd;

        /// <summary>
        /// Source samples and destination-resolution cells in the aligned window, and the source
        /// index of its first sample.
        /// </summary>
        private int _alignedWindowSourceCount;
        private int _alignedWindowDestinationCount;
        private int _alignedWindowSourceOffset;

        #endregion

        public int Count { get; private set; }
        public int WindowCount { get; private set; }
        public IAxis Axis { get; }
        public IReadOnlyAxis WindowAxis { get; }
        public IAxis WindowAlignedOnDataAxis { get; }
        public bool IsAxisCompressed { get; private set; }

        public IndexRange WindowBusinessIndexRange { get; private set; }

        public IIndexLookUpTable IndexLookUpTable {
            get { return _indexLookUpTable; }
        }

        /// <summary>
        /// Targets the full source limits.
        /// </summary>
        [Obsolete("Should use other ctor all the time.")]
        public TwoDimensionalBufferAxis(IReadOnlyDiscreteAxis sourceAxis, int targetedSize)
            : this(sourceAxis, sourceAxis.Start, sourceAxis.End, targetedSize) { }

        private readonly DisposableComposite _disposables = new DisposableComposite();

        public TwoDimensionalBufferAxis(IReadOnlyDiscreteAxis sourceAxis, double targetedStart, double targetEnd, int targetedSize) {
            if (!AreTargetLimitsCompatibleWithSourceLimits(targetedStart, targetEnd, sourceAxis)) {
                throw new ArgumentOutOfRangeException("targetedStart and/or targetEnd must intersect with sourceAxis");
            }

            SourceAxis = sourceAxis.CreateCopy();

            _destinationAxis = StandaloneAxis.Create(sourceAxis.Unit, targetedStart, targetEnd);
            _targetedSize = targetedSize;

            // Count is the targeted size capped at the number of source samples.
            UpdateEffectiveCount();

            _destinationWindowAxis = DiscreteAxis.CreateStartEnd(_destinationAxis.Unit, _destinationAxis.Start, _destinationAxis.End, 1);
            _destinationWindowAxis.ChangeCount(targetedSize);

            UpdateIntersectionLimits();

            _windowAlignedOnDataAxisSourceUnit = StandaloneAxis.Create(sourceAxis.Unit, sourceAxis.Start, sourceAxis.End);
            // This runs before WindowAlignedOnDataAxis is assigned, so the model-unit update
            // inside it is skipped here. The model axis is then created from limits that are
            // already aligned.
            UpdateAlignedWindow();

            WindowAlignedOnDataAxis = TwoDimensionalBufferUtils.GetOrCreateModelUnitAxis(_windowAlignedOnDataAxisSourceUnit);

            // When the unit needs conversion, this is a new StandaloneAxis with converted limits,
            // built once here.
            Axis = TwoDimensionalBufferUtils.GetOrCreateModelUnitAxis(_destinationAxis);
            // Any converting wrapper created here is added to _disposables and released by
            // Dispose.
            WindowAxis = TwoDimensionalBufferUtils.GetOrCreateModelUnitAxis(_destinationWindowAxis, _disposables);

            UpdateWindowBusinessIndexRanges();

            UpdateIsCompressedFlag();
        }

        public void Dispose() {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        public bool IsSizeSame(int size) {
            return _targetedSize == size;
        }

        /// <summary>
        /// Returns false without any change when the size is already current. The look-up table is
        /// not rebuilt here; only UpdateCompressionSettings does that.
        /// </summary>
        public bool Resize(int size) {
            if (IsSizeSame(size)) {
                return false;
            }

            _targetedSize = size;

            _destinationWindowAxis.ChangeCount(size);
            UpdateEffectiveCount();

            UpdateIntersectionLimits();
            UpdateAlignedWindow();

            UpdateWindowBusinessIndexRanges();
            UpdateIsCompressedFlag();

            return true;
        }

        public bool SetDestinationDataWindow(double start, double range) {
            return TrySetDestinationDataWindow(start, range);
        }

        public bool GetIsCompressed() {
            // E.g. 1000 source samples against 200 destination cells in the aligned window put
            // several samples in each cell, so the axis is compressed.
            var isIndexCompressed = _alignedWindowSourceCount > _alignedWindowDestinationCount;

            return isIndexCompressed;
        }

        public bool ResetDestinationDataWindow() {
            // Restores the window to the whole destination axis; returns false if the window
            // already spans it.
            if (IsSameDataWindow()) {
                return false;
            }

            TrySetDestinationDataWindow(_destinationAxis.Start, _destinationAxis.Range);

            return true;
        }

        public virtual void UpdateCompressionSettings(bool isBufferCompressed) {
            // Passing false while the axis is compressed throws. Passing true builds the table
            // even for an uncompressed axis.
            EnsureBufferCompressionFlagMatchesAxisCompressionState(isBufferCompressed);

            if (isBufferCompressed) {
                InitializeLookUpTable();
            }
            else {
                ClearLookUpTable();
            }

            UpdateIsCompressedFlag();
        }

        public IEnumerable<double> GetPositions() {
            // Yields WindowCount evenly spaced positions over the aligned window in the source
            // unit. Start 10, range 9 and WindowCount 4 give a step of 3 and the positions 10, 13,
            // 16 and 19.
            double current = _windowAlignedOnDataAxisSourceUnit.Start;
            double step = CalculateResolution(_windowAlignedOnDataAxisSourceUnit.Range, WindowCount);

            for (int i = 0; i < WindowCount; i++) {
                yield return current;
                current += step;
            }
        }

        protected virtual void Dispose(bool disposing) {
            if (!disposing) {
                return;
            }

            _disposables.Dispose();
        }

        private bool TrySetDestinationDataWindow(double start, double range) {
            if (IsSameDataWindow(start, range)) {
                return false;
            }

            // The window must lie within the destination axis, with 1e-11 of slack at each end;
            // otherwise ArgumentOutOfRangeException is thrown.
            ValidateDestinationDataValues(_destinationAxis.Start, _destinationAxis.End, start, range);

            ResizeDestinationWindow(start, range);

            return true;
        }

        private bool UpdateIsCompressedFlag() {
            var isCompressed = GetIsCompressed();

            return UpdateIsAxisCompressedFlag(isCompressed);
        }

        private bool UpdateIsAxisCompressedFlag(bool isCompressed) {
            if (IsAxisCompressed == isCompressed) {
                return false;
            }

            IsAxisCompressed = isCompressed;
            return true;
        }

        private void InitializeLookUpTable() {
            _indexLookUpTable = new DiscreteAxisPairIndexLookUpTable();

            // The table spans the raw intersection but uses the aligned window's sample count. The
            // buffer size equals WindowCount, and the resolution spreads the intersection range
            // over that many cells.
            double sourceRange = _windowIntersectionEnd - _windowIntersectionStart;
            int bufferSize = Math.Min(_alignedWindowDestinationCount, _alignedWindowSourceCount);

            double resolution = CalculateResolution(sourceRange, bufferSize);

            // The intersection start is the source start and the window start is the destination
            // start, so the table's destination offset is the number of cells between them. The
            // aligned source offset lets lookups use absolute source indices.
            _indexLookUpTable.Initialize(
                _windowIntersectionStart, sourceRange, _alignedWindowSourceCount,
                _destinationWindowAxis.Start, _destinationWindowAxis.Range, resolution, bufferSize,
                _alignedWindowSourceOffset);
        }

        private void ClearLookUpTable() {
            _indexLookUpTable = null;
        }

        private void UpdateWindowBusinessIndexRanges() {
            int alignedWindowSourceStart = _alignedWindowSourceOffset;

            WindowBusinessIndexRange = IndexRange.CreateFromCount(alignedWindowSourceStart, _alignedWindowSourceCount, int.MaxValue);
        }

        private void UpdateEffectiveCount() {
            Count = Math.Min(_targetedSize, SourceAxis.Count);
        }

        private bool IsSameDataWindow() {
            return IsSameDataWindow(_destinationAxis.Start, _destinationAxis.Range);
        }

        private bool IsSameDataWindow(double start, double range) {
            return Comparison.AreApproximatelyEqual(start, _destinationWindowAxis.Start)
                && Comparison.AreApproximatelyEqual(range, _destinationWindowAxis.Range);
        }

        private void ResizeDestinationWindow(double start, double range) {
            _destinationWindowAxis.ResizeStartRangeCount(start, range, _targetedSize);
            UpdateIntersectionLimits();
            UpdateAlignedWindow();
            UpdateWindowBusinessIndexRanges();
            UpdateIsCompressedFlag();
        }

        private void EnsureBufferCompressionFlagMatchesAxisCompressionState(bool isBufferCompressed) {
            if (isBufferCompressed) {
                return;
            }

            bool isAxisCompressed = GetIsCompressed();

            if (!isAxisCompressed) {
                return;
            }

            throw new InvalidOperationException("If this axis is compressed, buffer is compressed. Should receive true.");
        }

        private void UpdateAlignedWindow() {
            double alignedStart;
            double alignedEnd;

            // An empty intersection keeps its own limits and offset 0, because it has no span of
            // samples to snap to.
            if (Comparison.AreApproximatelyEqual(_windowIntersectionStart, _windowIntersectionEnd)) {
                // Axis is empty
                alignedStart = _windowIntersectionStart;
                alignedEnd = _windowIntersectionEnd;
                _alignedWindowSourceOffset = 0;

            }
            else {
                WindowAlignedOnSourceResolutionAxis.CalculateAlignedLimits(SourceAxis, _windowIntersectionStart, _windowIntersectionEnd,
                    out alignedStart, out alignedEnd, out _alignedWindowSourceOffset);
            }

            double aligedWindowRange = alignedEnd - alignedStart;
            // CalculateCount gives floor(range / resolution) + 1. An aligned range of 9 with
            // source resolution 1 gives 10 samples. A window of range 99 and 34 cells has
            // resolution 3, which gives 4 destination cells, so WindowCount is 4.
            _alignedWindowSourceCount = CalculateCount(aligedWindowRange, SourceAxis.Resolution);

            var destinationResolution = CalculateResolution(_destinationWindowAxis.Range, _targetedSize);
            _alignedWindowDestinationCount = CalculateCount(aligedWindowRange, destinationResolution);

            _windowAlignedOnDataAxisSourceUnit.ChangeStartAndEnd(alignedStart, alignedEnd);

            // The model-unit axis needs its own update only when it is a separate converted
            // object. Without conversion it is this same axis and was already changed above.
            var modelAlignedAxis = WindowAlignedOnDataAxis as StandaloneAxis;
            if (modelAlignedAxis != null && !ReferenceEquals(modelAlignedAxis, _windowAlignedOnDataAxisSourceUnit)) {
                UnitType sourceUnit = _windowAlignedOnDataAxisSourceUnit.Unit;
                modelAlignedAxis.ChangeStartAndEnd(
                    UnitUtils.Convert(alignedStart, sourceUnit, modelAlignedAxis.Unit),
                    UnitUtils.Convert(alignedEnd, sourceUnit, modelAlignedAxis.Unit));
            }

            WindowCount = Math.Min(_alignedWindowDestinationCount, _alignedWindowSourceCount);
        }

        private void UpdateIntersectionLimits() {
            var intersection = AxisIntersectionHelper.CalculateIntersection(_destinationWindowAxis, SourceAxis);
            _windowIntersectionStart = intersection.Start;
            _windowIntersectionEnd = intersection.End;
        }

        private static bool AreTargetLimitsCompatibleWithSourceLimits(double targetStart, double targetEnd, IReadOnlyAxis source) {
            // An empty target is accepted against an empty source; otherwise the target must
            // intersect the source.
            if (CalculateIsEmpty(targetStart, targetEnd) && source.IsEmpty) {
                return true;
            }

            return AxisIntersectionHelper.AreIntersecting(targetStart, targetEnd, source.Start, source.End);
        }

        private static void ValidateDestinationDataValues(double axisStart, double axisEnd, double start, double range) {
            const double epsilon = 1e-11;
            const string strMessage1 =
                "Destination {0} ({1}) and {2} ({3}) must be contained within the destination axis of [{4}, {5}]";

            if (Comparison.IsGreaterThanOrEqual(start, axisStart, epsilon) && Comparison.IsSmallerThanOrEqual(start + range, axisEnd, epsilon)) {
                return;
            }

            throw new ArgumentOutOfRangeException(string.Format(strMessage1, "start", start, "range", range, axisStart, axisEnd));
        }

        private static int CalculateCount(double range, double resolution) {
            if (Comparison.AreApproximatelyEqual(0, range) || Comparison.AreApproximatelyEqual(0, resolution)) {
                return 1;
            }

            return (int)(range / resolution) + 1;
        }

        private static double CalculateResolution(double range, int count) {
            // One cell or an empty range yields 1 instead of dividing by zero.
            if (count == 1 || Comparison.AreApproximatelyEqual(0, range)) {
                return 1;
            }

            return range / (count - 1);
        }

        private static bool CalculateIsEmpty(double start, double end) {
            double range = end - start;

            return Comparison.AreApproximatelyEqual(0, range);
        }
    }

    internal static class TwoDimensionalBufferUtils {
        public static IConverter<double, double> CreateModelUnitConverter(UnitType businessUnit) {
            UnitType modelUnit = GetModelUnit(businessUnit);

            return new UnitConverter<double>(modelUnit, businessUnit);
        }

        public static UnitType GetModelUnit(UnitType businessUnit) {
            // Distance units are mapped to the shared model distance unit; every other unit is
            // kept as it is.
            return businessUnit.GetUnitTypeCategory() != UnitCategory.Distance ? businessUnit : Units.Instance.DistanceUnitType.Value;
        }

        /// <summary>
        /// Returns the axis itself when its unit is already the model unit. Otherwise it returns a
        /// converting wrapper that is added to the given collection for disposal.
        /// </summary>
        public static IReadOnlyDiscreteAxis GetOrCreateModelUnitAxis(IReadOnlyDiscreteAxis axis, ICollection<IDisposable> disposables) {
            UnitType originalUnit = axis.Unit;
            UnitType modelUnit = GetModelUnit(originalUnit);
            if (modelUnit == originalUnit) {
                return axis;
            }

            var newAxis = new UnitConvertibleDiscreteAxis(axis, modelUnit);
            disposables.Add(newAxis);

            return newAxis;
        }

        /// <summary>
        /// Unlike the discrete overload, this returns a new StandaloneAxis with converted limits,
        /// so it does not follow later changes to the input axis.
        /// </summary>
        public static IAxis GetOrCreateModelUnitAxis(IAxis axis) {
            UnitType originalUnit = axis.Unit;
            UnitType modelUnit = GetModelUnit(originalUnit);
            if (modelUnit == originalUnit) {
                return axis;
            }

            double modelStart = UnitUtils.Convert(axis.Start, originalUnit, modelUnit);
            double modelEnd = UnitUtils.Convert(axis.End, originalUnit, modelUnit);

            return StandaloneAxis.Create(modelUnit, modelStart, modelEnd);
        }
    }
}
