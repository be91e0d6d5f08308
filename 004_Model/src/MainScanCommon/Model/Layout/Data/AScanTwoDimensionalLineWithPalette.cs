using System.Collections.Generic;
using BaseUtil.Net.Data;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;

namespace Minoza.Model.Layout.Data
{
    /// <summary> A line in 2 dimensions between absolute X-values (Index) and absolute Y-values (Depth or Amplitude). </summary>
    ///<remarks> Implements the <see cref="ITwoDimensionalLineWithPalette"/> for one leg of an <see cref="IAScan"/>.</remarks>
    internal class AScanLegTwoDimensionalLineWithPalette : ITwoDimensionalLineWithPalette
    {
        /// <summary>
        /// Also the key of this line in its collection, so it must match the leg's position in
        /// VolumetricLegs.
        /// </summary>
        private readonly int _legIndex;
        private readonly BusinessAScanAmplitudeReadonlyList _businessAmplitudeList;
        private readonly PaletteAccessor _paletteAccessor;

        private IAScan _businessAScan;

        private float _lastUpdatedAmplitudeAxisStart;
        private float _lastUpdatedAmplitudeAxisEnd;

        private float _lastUpdatedLegDepthStart;
        private float _lastUpdatedLegDepthEnd;

        private float _lastUpdatedLegIndexStart;
        private float _lastUpdatedLegIndexEnd;

        /// <summary>Serves as a unique identifier</summary>
        /// <remarks>In this case equals to the leg index</remarks>
        public int Id { get; }

        /// <summary>Gets the amount of points in Amplitude and PaletteIndices</summary>
        public int PointCount { get; private set; }
        /// <summary>Left (lower) borderline value of the X values</summary>
        public float AbsoluteStartX => _lastUpdatedLegIndexStart;

        /// <summary>Right (higher) borderline value of the X values</summary>
        public float AbsoluteEndX => _lastUpdatedLegIndexEnd;

        /// <summary>Upper (lower) borderline value of the Y values</summary>
        public float AbsoluteStartY => _lastUpdatedLegDepthStart;

        /// <summary>Lower (higher) borderline value of the Y values</summary>
        public float AbsoluteEndY => _lastUpdatedLegDepthEnd;

        /// <summary>Palette indices of the amplitude values</summary>
        public IReadOnlyList<int> PaletteIndices { get; }

        /// <param name="legIndex">Index of the leg of the scan that this line represents</param>
        /// <param name="businessAScan">The a-scan's business object</param>
        /// <param name="percentageMode">Percentage mode passed to the amplitude list</param>
        /// <param name="amplitudePaletteStart">palette-internal start value to be kept</param>
        /// <param name="amplitudePaletteEnd">palette-internal end value to be kept</param>
        public AScanLegTwoDimensionalLineWithPalette(int legIndex, IAScan businessAScan, float percentageMode, float amplitudePaletteStart, float amplitudePaletteEnd)
        {
            Id = legIndex;
            _legIndex = legIndex;
            _businessAScan = businessAScan;
            // The amplitude list is created before the palette accessor because the accessor reads
            // its values from it.
            _businessAmplitudeList = new BusinessAScanAmplitudeReadonlyList(_businessAScan, percentageMode);

            // Needs _legIndex set first, since it picks the leg by that index.
            UpdateLegsProperties(_businessAScan);

            var businessAmplitudeAxis = _businessAScan.AmplitudeAxis;
            // Only a proper range (start below end) makes the caller's limits apply, with clipping
            // on both ends. Equal or reversed limits, such as 0 and 0, fall back to the scan's own
            // amplitude axis.
            if (amplitudePaletteStart < amplitudePaletteEnd)
            {
                // we have defined both limits so we care for them
                _paletteAccessor = new PaletteAccessor(_businessAmplitudeList, PaletteAccessor.ClippingMode.Both, amplitudePaletteStart, amplitudePaletteEnd);
            }
            else
            {
                var paletteAccessorClippingMode = ChooseClippingMode(businessAmplitudeAxis);
                _paletteAccessor = new PaletteAccessor(_businessAmplitudeList, businessAmplitudeAxis, paletteAccessorClippingMode);
            }

            // Bound once to the accessor's list. UpdateSource changes the accessor in place and
            // never replaces it, so this reference stays valid.
            PaletteIndices = _paletteAccessor.Indices;
            // These are stored even when explicit palette limits were used. UpdateSource compares
            // against them to detect an axis change.
            _lastUpdatedAmplitudeAxisStart = (float)businessAmplitudeAxis.Start;
            _lastUpdatedAmplitudeAxisEnd = (float)businessAmplitudeAxis.End;
        }

        /// <summary> Returns current Amplitude Data at a certain point (index!) of the Scan -> point-count-1 = the end of the scan. </summary>
        public float AmplitudeAt(int index)
        {
            return _businessAScan.AmplitudeAt(index);
        }

        /// <summary>
        /// PointCount is set before the positions are read, because the last position is taken at
        /// PointCount - 1. A leg with no positions would request position -1.
        /// </summary>
        private void UpdateLegsProperties(IAScan businessAScan)
        {
            var businessLeg = businessAScan.VolumetricLegs[_legIndex];
            PointCount = businessLeg.PositionCount;

            var firstPosition = businessLeg.GetPointPosition(0);
            var lastPosition = businessLeg.GetPointPosition(PointCount - 1);


            _lastUpdatedLegIndexStart = firstPosition.Index;
            _lastUpdatedLegDepthStart = firstPosition.Depth;
            _lastUpdatedLegIndexEnd = lastPosition.Index;
            _lastUpdatedLegDepthEnd = lastPosition.Depth;
        }



        /// <summary>
        /// Updates the business object that is used as a source and brings the line into sync with the new data.
        /// </summary>
        /// <param name="businessAScan">The new source</param>
        public void UpdateSource(IAScan businessAScan)
        {
            _businessAScan = businessAScan;
            
            // all the following stuff will update the data which has already been sourced to save space.
            _businessAmplitudeList.UpdateSource(_businessAScan);

            UpdateLegsProperties(_businessAScan);

            var amplitudeAxis = _businessAScan.AmplitudeAxis;
            var amplitudeAxisStart = amplitudeAxis.Start;
            var amplitudeAxisEnd = amplitudeAxis.End;

            // The accessor is re-axised only when start or end moved beyond the approximate
            // tolerance. An unchanged axis leaves the palette state untouched.
            if (!Comparison.AreApproximatelyEqual(_lastUpdatedAmplitudeAxisStart, amplitudeAxisStart) ||
                !Comparison.AreApproximatelyEqual(_lastUpdatedAmplitudeAxisEnd, amplitudeAxisEnd))
            {
                // Stored as float to match the stored fields, so the next approximate comparison
                // uses the same precision.
                _lastUpdatedAmplitudeAxisStart = (float) amplitudeAxisStart;
                _lastUpdatedAmplitudeAxisEnd = (float) amplitudeAxisEnd;
                var clippingMode = ChooseClippingMode(amplitudeAxis);
                _paletteAccessor.UpdateAxis(amplitudeAxis, clippingMode);
            }
        }

        /// <summary>
        /// An axis starting below zero, e.g. -100 to 100, clips both ends. An axis starting at zero
        /// or above, e.g. 0 to 100, clips only the maximum.
        /// </summary>
        private static PaletteAccessor.ClippingMode ChooseClippingMode(IReadOnlyAxis businessAxis)
        {
            var clippingMode = businessAxis.Start < 0 ? PaletteAccessor.ClippingMode.Both : PaletteAccessor.ClippingMode.MaxOnly;
            return clippingMode;
        }
    }
}
