using BaseUtil.Net.Data;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;
using System;
using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// This class represents a specific x-value line in the <see cref="TotalFocusingMethodEndScanCycle"/>. It provides its
    /// depth, amplitude values and location and returns them on demand. The values and the location are obtained
    /// through <see cref="BusinessVolumetricPolylineDataToIReadonlyListOfAmplitudeAdapter"/> and <see cref="VolumePosition"/>
    /// </summary>
    public class TotalFocusingMethodEndScanTwoDimensionalLineWithPalette : ITwoDimensionalLineWithPalette
    {
        /// <summary>
        /// Adapts the polyline data as the amplitude list that the palette accessor reads.
        /// </summary>
        private readonly BusinessVolumetricPolylineDataToIReadonlyListOfAmplitudeAdapter _businessAmplitudeList;
        private readonly PaletteAccessor _paletteAccess;
        private readonly uint _id;
        private IVolumetricPolylineData _polylineData;
        private int _pointCount;
        private VolumePosition _absoluteStart;
        private VolumePosition _absoluteEnd;

        /// <summary>
        /// Serves as a unique identifier
        /// </summary>
        ///<remarks>In this case equals to the columnId of this line</remarks>
        public int Id => (int)_id;

        /// <summary>
        /// Gets the amount of points in Amplitude and PaletteIndices
        /// </summary>
        public int PointCount => _pointCount;

        /// <summary>
        /// Left (lower) borderline value of the X values
        /// </summary>
        public float AbsoluteStartX
        {
            get { return _absoluteStart.Index; }
        }

        /// <summary>
        /// Right (higher) borderline value of the X values
        /// </summary>
        public float AbsoluteEndX
        {
            get { return _absoluteEnd.Index; }
        }

        /// <summary>
        /// Upper (lower) borderline value of the Y values
        /// </summary>
        public float AbsoluteStartY
        {
            get { return _absoluteStart.Depth; }
        }

        /// <summary>
        /// Lower (higher) borderline value of the Y values
        /// </summary>
        public float AbsoluteEndY
        {
            get { return _absoluteEnd.Depth; }
        }

        /// <summary>
        /// Palette indices of the amplitude values
        /// </summary>
        public IReadOnlyList<int> PaletteIndices => _paletteAccess.Indices;

        /// <param name="columnId">ColumnID to find the leg</param>
        /// <param name="volumetricPolylineDataCollection">The collection holding the polyline data of all columns</param>
        /// <param name="amplitudePaletteStart">palette-internal start value to be kept</param>
        /// <param name="amplitudePaletteEnd">palette-internal end value to be kept</param>
        public TotalFocusingMethodEndScanTwoDimensionalLineWithPalette(uint columnId, IVolumetricPolylineDataCollection volumetricPolylineDataCollection, float amplitudePaletteStart, float amplitudePaletteEnd)
        {
            _id = columnId;
            // The column id is both the lookup key into the collection and this line's Id.
            _polylineData = volumetricPolylineDataCollection[columnId];
            // Must be set before UpdateAbsoluteXAndYValues, which takes the end position at
            // _pointCount - 1.
            _pointCount = _polylineData.PointCount;
            UpdateAbsoluteXAndYValues(_polylineData);
            _businessAmplitudeList = new BusinessVolumetricPolylineDataToIReadonlyListOfAmplitudeAdapter(_polylineData);

            // Unlike the AScan leg line, this always clips both ends with the given limits and
            // never falls back to an axis.
            _paletteAccess = new PaletteAccessor(_businessAmplitudeList, PaletteAccessor.ClippingMode.Both, amplitudePaletteStart, amplitudePaletteEnd);
        }

        /// <summary>
        /// Returns current Amplitude Data at a certain point (index!) of the Scan -> point-count-1 = the end of the scan.
        /// </summary>
        public float AmplitudeAt(int index)
        {
            return _polylineData.AmplitudeAt(index);
        }

        /// <summary>
        /// Takes the current business object to update the business object it is connected to.
        /// </summary>
        public void UpdateSource(IVolumetricPolylineDataCollection volumetricPolylineDataCollection)
        {
            // The same column id is looked up again, so the collection must still contain it.
            var columnPolylineData = volumetricPolylineDataCollection[_id];
            _polylineData = columnPolylineData;
            // The point count is refreshed before the limits are recomputed, since the end
            // position depends on it.
            _pointCount = columnPolylineData.PointCount;
            _businessAmplitudeList.UpdateSource(columnPolylineData);

            UpdateAbsoluteXAndYValues(columnPolylineData);
        }

        /// <summary>
        /// Start is position 0 and end is position PointCount - 1. For 5 points these are positions
        /// 0 and 4; with no points, position -1 is requested.
        /// </summary>
        private void UpdateAbsoluteXAndYValues(IVolumetricPolylineData businessVolumetricPolylineData)
        {
            _absoluteStart = businessVolumetricPolylineData.PositionAt(0);
            var endIndex = _pointCount - 1;
            _absoluteEnd = businessVolumetricPolylineData.PositionAt(endIndex);
        }



        private bool IsAmplitudeAxisCompatible(IReadOnlyAxis amplitudeAxis)
        {
            return amplitudeAxis.Unit == UnitType.Percent && Comparison.AreApproximatelyEqual(0, amplitudeAxis.Start) && Comparison.AreApproximatelyEqual(100, amplitudeAxis.End);
        }
    }
}
