/*
 * Wraps a single AScanFormationTwoDimensionalLineWithPalette, built from the whole formation, in a
 * one-entry dictionary under key 0 so it fits wherever a collection of lines is expected.
 */
using System.Collections.Generic;
using BaseUtil.Net.Extensions;
using Minoza.BusinessCore.Data;

namespace Minoza.Model.Layout.Data
{
    /// <summary> Takes an <see cref="IAScanFormation"/> that represents only one (or none) leg and is able to create a <see cref="ITwoDimensionalLineWithPalette"/> from that. </summary>
    internal class TwoDimensionalLineWithPaletteCollectionSingleLine : IUpdatableTwoDimensionalLineWithPaletteCollection
    {
        private readonly Dictionary<int, ITwoDimensionalLineWithPalette> _lines;
        private readonly AScanFormationTwoDimensionalLineWithPalette _line;

        public IReadOnlyDictionary<int, ITwoDimensionalLineWithPalette> Lines => _lines;

        public TwoDimensionalLineWithPaletteCollectionSingleLine(uint contextId, float percentageMode, IAScanFormation aScanFormation, float amplitudePaletteStart, float amplitudePaletteEnd)
        {
            aScanFormation.ThrowIfNull(nameof(aScanFormation));

            _line = new AScanFormationTwoDimensionalLineWithPalette(contextId, aScanFormation, percentageMode, amplitudePaletteStart, amplitudePaletteEnd);
            // Capacity 1 and the fixed key 0 hold for the object's lifetime: updates go to the
            // same line, so Lines never changes size.
            _lines = new Dictionary<int, ITwoDimensionalLineWithPalette>(1) {{0, _line}};
        }

        public void UpdateSource(IAScanFormation aScanFormation)
        {
            // Forwards the new formation to the single line, which resyncs itself.
            _line.UpdateSource(aScanFormation);
        }
    }
}
