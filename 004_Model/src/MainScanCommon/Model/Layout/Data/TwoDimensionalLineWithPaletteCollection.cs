/*
 * Builds one line per leg of the A-scan that the context id selects from a formation, keyed by leg
 * index. Later updates point each existing line at the new formation's scan instead of rebuilding
 * them, so lines are created only in the constructor.
 */
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using Minoza.BusinessCore.Data;
using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    internal class TwoDimensionalLineWithPaletteCollection : IUpdatableTwoDimensionalLineWithPaletteCollection
    {
        private readonly uint _contextId;
        /// <summary>
        /// Holds the concrete leg lines so UpdateSource can call their own UpdateSource, while
        /// Lines exposes them as the interface type.
        /// </summary>
        private readonly CovariantDictionary<int, ITwoDimensionalLineWithPalette, AScanLegTwoDimensionalLineWithPalette> _lines;

        public IReadOnlyDictionary<int, ITwoDimensionalLineWithPalette> Lines => _lines;

        public TwoDimensionalLineWithPaletteCollection(uint contextId, float percentageMode, IAScanFormation aScanFormation, float amplitudePaletteStart, float amplitudePaletteEnd)
        {
            aScanFormation.ThrowIfNull(nameof(aScanFormation));

            _contextId = contextId;

            // The context id is kept so every later update reads the same scan out of the
            // formation.
            var businessAScan = aScanFormation[_contextId];
            var linesCount = businessAScan.VolumetricLegs.Count;

            _lines = new CovariantDictionary<int, ITwoDimensionalLineWithPalette, AScanLegTwoDimensionalLineWithPalette>(linesCount);
            for (var legIndex = 0; legIndex < linesCount; legIndex++)
            {
                var line = new AScanLegTwoDimensionalLineWithPalette(legIndex, businessAScan, percentageMode, amplitudePaletteStart, amplitudePaletteEnd);
                _lines.Add(legIndex, line);
            }
        }

        public void UpdateSource(IAScanFormation aScanFormation)
        {
            var businessAScan = aScanFormation[_contextId];
            // Walks the new scan's leg count and looks up existing lines by index, so it relies on
            // that count not exceeding the number of legs seen at construction.
            for (int legIndex = 0, linesCount = businessAScan.VolumetricLegs.Count; legIndex < linesCount; legIndex++)
            {
                _lines[legIndex].UpdateSource(businessAScan);
            }
        }
    }
}
