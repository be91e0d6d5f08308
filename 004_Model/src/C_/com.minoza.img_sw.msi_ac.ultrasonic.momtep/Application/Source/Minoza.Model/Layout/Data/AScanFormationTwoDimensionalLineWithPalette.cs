/*
 * Presents one A-scan of a formation, selected by context id, as a two-dimensional line with
 * palette indices. The constructor fixes how depth is read from the A-scan's correction level. It
 * computes the point count and end positions, and wraps the amplitudes scaled by percentage mode.
 * The palette accessor either clips to an explicit amplitude range or follows the formation's
 * amplitude axis. UpdateSource swaps in the current A-scan for the same context id and refreshes
 * the count and positions. It re-applies the palette axis only when the axis limits moved.
 */
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.Model.Tool;
using System;
using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    public class AScanFormationTwoDimensionalLineWithPalette
        : ITwoDimensionalLineWithPalette
    {
        private readonly uint _contextId;
        private readonly BusinessAScanAmplitudeReadonlyList _businessAmplitudeList;
        private readonly PaletteAccessor _paletteAccessor;
        /// <summary>
        /// This is chosen once from the first A-scan's correction level, and UpdateSource does not
        /// revisit it.
        /// </summary>
        private readonly Func<Positions, float> _yFromPositionsAccessor;

        private IAScan _businessAScan;

        /// <summary>
        /// These are the last applied axis limits. Comparing them with a tolerance avoids
        /// re-applying the palette axis on every update.
        /// </summary>
        private float _lastUpdatedAmplitudeAxisStart;
        private float _lastUpdatedAmplitudeAxisEnd;

        public int Id { get; }
        public int PointCount { get; private set; }

        public float AbsoluteStartX { get; private set; }
        public float AbsoluteEndX { get; private set; }
        public float AbsoluteStartY { get; private set; }
        public float AbsoluteEndY { get; private set; }
        public IReadOnlyList<int> PaletteIndices => _paletteAccessor.Indices;

        public AScanFormationTwoDimensionalLineWithPalette(
            uint contextId,
            IAScanFormation aScanFormation,
            float percentageMode,
            float amplitudePaletteStart,
            float amplitudePaletteEnd)
        {
            Id = (int)contextId;
            _contextId = contextId;

            _businessAScan = aScanFormation[_contextId];
            // Any correction level other than Volume, Angle or Armed throws, so construction
            // fails.
            CreateCorrectionLevelAccessor(_businessAScan.CorrectionLevel, out _yFromPositionsAccessor);
            UpdatePointCount();
            UpdatePositions();

            // This throws when percentageMode is zero or negative.
            _businessAmplitudeList = new BusinessAScanAmplitudeReadonlyList(_businessAScan, percentageMode);

            var businessAmplitudeAxis = aScanFormation.AmplitudeAxis;
            // The explicit range is used only when start is below end. Equal or reversed values,
            // such as 0 and 0, fall back to the formation's amplitude axis.
            if (amplitudePaletteStart < amplitudePaletteEnd)
            {
                _paletteAccessor = new PaletteAccessor(
                    _businessAmplitudeList,
                    PaletteAccessor.ClippingMode.Both,
                    amplitudePaletteStart,
                    amplitudePaletteEnd);
            }
            else
            {
                var clippingMode = ChooseClippingMode(businessAmplitudeAxis);
                _paletteAccessor = new PaletteAccessor(
                    _businessAmplitudeList,
                    businessAmplitudeAxis,
                    clippingMode);
            }

            _lastUpdatedAmplitudeAxisStart = (float)businessAmplitudeAxis.Start;
            _lastUpdatedAmplitudeAxisEnd = (float)businessAmplitudeAxis.End;
        }

        public float AmplitudeAt(int index)
        {
            // This returns the raw A-scan amplitude, without the percentage-mode scaling that the
            // palette's amplitude list applies.
            return _businessAScan.AmplitudeAt(index);
        }

        public void UpdateSource(IAScanFormation aScanFormation)
        {
            _businessAScan = aScanFormation[_contextId];
            _businessAmplitudeList.UpdateSource(_businessAScan);

            UpdatePointCount();
            UpdatePositions();

            // Here the axis is taken from the A-scan itself, whereas the constructor reads the
            // formation's AmplitudeAxis.
            var businessAmplitudeAxis = _businessAScan.AmplitudeAxis;
            double newStartValue = businessAmplitudeAxis.Start;
            double newEndValue = businessAmplitudeAxis.End;
            if (!BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(_lastUpdatedAmplitudeAxisStart, newStartValue) ||
                !BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(_lastUpdatedAmplitudeAxisEnd, newEndValue))
            {
                _lastUpdatedAmplitudeAxisStart = (float)newStartValue;
                _lastUpdatedAmplitudeAxisEnd = (float)newEndValue;

                var clippingMode = ChooseClippingMode(businessAmplitudeAxis);
                _paletteAccessor.UpdateAxis(businessAmplitudeAxis, clippingMode);
            }
        }

        private void UpdatePointCount()
        {
            // A no-data A-scan reports zero points whatever its PointCount says, which makes
            // UpdatePositions zero all extents.
            PointCount = _businessAScan.IsNoData ? 0 : _businessAScan.PointCount;
        }

        private void UpdatePositions()
        {
            if (PointCount > 0)
            {
                // Only the first and last points are read. X comes from the angle-corrected
                // surface, and Y comes from the accessor chosen for the correction level.
                var startPosition = _businessAScan.PositionAt(0);
                AbsoluteStartX = startPosition.AngleCorrectedSurface;
                AbsoluteStartY = _yFromPositionsAccessor(startPosition);

                int endIndex = PointCount - 1;
                var endPosition = _businessAScan.PositionAt(endIndex);
                AbsoluteEndX = endPosition.AngleCorrectedSurface;
                AbsoluteEndY = _yFromPositionsAccessor(endPosition);
            }
            else
            {
                AbsoluteStartX = 0.0f;
                AbsoluteStartY = 0.0f;
                AbsoluteEndX = 0.0f;
                AbsoluteEndY = 0.0f;
            }
        }

        private static void CreateCorrectionLevelAccessor(
            UltrasoundPositionCorrectionLevel correctionLevel,
            out Func<Positions, float> yFromPositionsAccessor)
        {
            switch (correctionLevel)
            {
                case UltrasoundPositionCorrectionLevel.Volume:
                    yFromPositionsAccessor = (Positions positions) => { return positions.VolumeDepth; };
                    break;

                case UltrasoundPositionCorrectionLevel.Angle:
                    yFromPositionsAccessor = (Positions positions) => { return positions.AngleCorrectedDepth; };
                    break;

                case UltrasoundPositionCorrectionLevel.Armed:
                    yFromPositionsAccessor = (Positions positions) => { return positions.HalfPathDistance; };
                    break;

                default:
                    throw new InvalidOperationException($"Invalid or unsupported correction level '{correctionLevel}'.");
            }
        }

        private static PaletteAccessor.ClippingMode ChooseClippingMode(BaseUtil.Net.Data.IReadOnlyAxis businessAxis)
        {
            // An axis starting below zero, say at -20, clips both ends. One starting at 0 or above
            // clips only the maximum.
            return businessAxis.Start < 0.0
                ? PaletteAccessor.ClippingMode.Both
                : PaletteAccessor.ClippingMode.MaxOnly;
        }
    }
}
