/*
 * Maps index-axis positions to and from context indices and playback indices, treating the axis as
 * zones of contextQuantity cells. Each public method first converts the data area's cell
 * resolution and start, and the offset, into the caller's position unit, and GetZonePosition
 * locates the zone a position falls in.
 */
using System;
using Minoza.BusinessCore;
using BaseUtil.Net.Unit;

namespace Minoza.Model.Inspection
{
    class IndexPositionConverter
    {
        private readonly IDataArea _dataArea;

        public IndexPositionConverter(IDataArea dataArea)
        {
            _dataArea = dataArea;
        }

        /// <summary>
        /// For contextIndex 0 to contextQuantity-1 the rebuilt position stays in the zone of
        /// currentIndexPosition, so the result is that zone's first playback index.
        /// </summary>
        public long ContextIndexToPlaybackIndexPosition(int contextIndex, int contextQuantity, double currentIndexPosition, UnitType currentIndexPositionUnit, double indexOffset, UnitType indexOffsetUnit)
        {
            double indexPosition = ContextIndexToIndexPosition(contextIndex, contextQuantity, currentIndexPosition, currentIndexPositionUnit, indexOffset, indexOffsetUnit);
            return IndexPositionToPlaybackIndexPosition(indexPosition, currentIndexPositionUnit, contextQuantity, indexOffset, indexOffsetUnit);
        }

        public long IndexPositionToPlaybackIndexPosition(double indexPosition, UnitType indexPositionUnit, int contextQuantity, double indexOffset, UnitType indexOffsetUnit)
        {
            double indexIncrement = UnitUtils.Convert(_dataArea.IndexCellResolution.Value, _dataArea.IndexCellResolution.Unit, indexPositionUnit);
            double indexStart = UnitUtils.Convert(_dataArea.IndexStart.Value, _dataArea.IndexStart.Unit, indexPositionUnit);
            indexOffset = UnitUtils.Convert(indexOffset, indexOffsetUnit, indexPositionUnit);
           
            // Zone number times contextQuantity; with start 0, offset 0, resolution 1 and
            // contextQuantity 4, position 9.6 gives (9.6+0.5)/4 = 2.525, floor 2, result 8.
            return (long)Math.Floor(GetZonePosition(indexPosition, contextQuantity, indexStart, indexOffset, indexIncrement)) * contextQuantity;
        }

        public double ContextIndexToIndexPosition(int contextIndex, int contextQuantity, double currentIndexPosition, UnitType currentIndexPositionUnit, double indexOffset, UnitType indexOffsetUnit)
        {
            double indexIncrement = UnitUtils.Convert(_dataArea.IndexCellResolution.Value, _dataArea.IndexCellResolution.Unit, currentIndexPositionUnit);
            double indexStart = UnitUtils.Convert(_dataArea.IndexStart.Value, _dataArea.IndexStart.Unit, currentIndexPositionUnit);
            indexOffset = UnitUtils.Convert(indexOffset, indexOffsetUnit, currentIndexPositionUnit);

            double zoneResolution = indexIncrement * contextQuantity;
            double index = Math.Floor(GetZonePosition(currentIndexPosition, contextQuantity, indexStart, indexOffset, indexIncrement));
            
            // Same example with contextIndex 1 and current position 9.6: zone 2, so 0 + 0 + 1 +
            // 2*4 = 9, in currentIndexPositionUnit.
            return indexOffset + indexStart + (contextIndex * indexIncrement) + (index * zoneResolution);
        }

        public int IndexPositionToContextIndex(double indexPosition, UnitType indexPositionUnit, int contextQuantity, double indexOffset, UnitType indexOffsetUnit)
        {
            double indexIncrement = UnitUtils.Convert(_dataArea.IndexCellResolution.Value, _dataArea.IndexCellResolution.Unit, indexPositionUnit);
            double indexStart = UnitUtils.Convert(_dataArea.IndexStart.Value, _dataArea.IndexStart.Unit, indexPositionUnit);
            indexOffset = UnitUtils.Convert(indexOffset, indexOffsetUnit, indexPositionUnit);
            
            // The half cell rounds to the nearest cell, and double % keeps the dividend's sign, so
            // 9.6 gives 10.1 % 4 = 2.1, floor 2, while -1.2 gives -0.7, floor -1.
            double result = Math.Floor(((indexPosition - indexOffset - indexStart + indexIncrement / 2) / indexIncrement % contextQuantity));

            if (result < 0)
            {
                // Wraps a negative cell into range, so -1 becomes 4 - 1 = 3.
                result = contextQuantity - Math.Abs(result);
            }

            return (int)result;
        }

        /// <summary>
        /// A zero resolution or contextQuantity divides by zero here.
        /// </summary>
        private static double GetZonePosition(double indexPosition, int contextQuantity, double indexStart, double indexOffset, double indexResolution)
        {
            double zoneResolution = indexResolution * contextQuantity;

            return (indexPosition - indexOffset - indexStart + (indexResolution / 2)) / zoneResolution;
        }
    }
}
