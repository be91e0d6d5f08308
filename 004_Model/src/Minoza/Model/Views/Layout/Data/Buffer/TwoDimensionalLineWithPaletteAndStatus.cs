/*
 * Holds one display column of a two-dimensional view: a palette index and a status for each point
 * along Y, placed at a single X position. WriteAt turns a data value into a palette index through
 * the converter and updates the point's status in place. Clear and Resize reset points to index 0
 * with the shared cleared template. AmplitudeAt returns 0 for any index.
 */
namespace Minoza.Model.Layout.Data.Buffer
{
    using System.Collections.Generic;
    using BaseUtil.Net.Extensions;
    using JetBrains.Annotations;
    using BusinessCore.Data;

    internal class TwoDimensionalLineWithPaletteAndStatus : ITwoDimensionalLineWithPaletteAndStatus, ITwoDimensionalLineWithPalette
    {
        private readonly IDataPaletteConverter _cScanDataPaletteConverter;
        /// <summary>
        /// Template for the cleared state. Each slot gets its own DataStatus built from it, and
        /// Clear updates slots from it.
        /// </summary>
        private static readonly CScanDataStatus ClearedDataStatus = new CScanDataStatus { IsCleared = true};
        private int[] _paletteIndexes;
        private DataStatus[] _dataStatuses;

        public int Id { get; }

        public int PointCount { get; private set; }

        public float AbsoluteStartX { get; private set; }

        public float AbsoluteEndX { get; private set; }

        public float AbsoluteStartY { get; private set; }

        public float AbsoluteEndY { get; private set; }

        public IReadOnlyList<int> PaletteIndices => _paletteIndexes;

        public IReadOnlyList<IDataStatus> DataStatuses => _dataStatuses;

        public TwoDimensionalLineWithPaletteAndStatus(int id,
            IDataPaletteConverter cScanDataPaletteConverter,
            float start, float end, int count, float xPosition)
        {
            cScanDataPaletteConverter.ThrowIfNull(nameof(cScanDataPaletteConverter));
            _cScanDataPaletteConverter = cScanDataPaletteConverter;
            Id = id;
            Resize(start, end, count);
            SetAbsoluteXPosition(xPosition);
        }

        public float AmplitudeAt(int index)
        {
            return 0;
        }

        /// <summary>
        /// The Y bounds are always updated. The arrays are reallocated only when the count changes,
        /// so a resize to the same count keeps the written data. Fresh slots hold index 0 and a
        /// cleared status.
        /// </summary>
        public void Resize([NotNull] float start, [NotNull]float end, [NotNull]int count)
        {
            AbsoluteStartY = start;
            AbsoluteEndY = end;
            if (count == PointCount)
            {
                return;
            }

            PointCount = count;
            _paletteIndexes = new int[count];
            _dataStatuses = new DataStatus[count];

            for (var i = 0; i < count; i++)
            {
                _dataStatuses[i] = new DataStatus(ClearedDataStatus);
            }
        }

        /// <summary>
        /// A column is a vertical line at one X, so the start and the end get the same position.
        /// </summary>
        public void SetAbsoluteXPosition(float xPosition)
        {
            AbsoluteStartX = xPosition;
            AbsoluteEndX = xPosition;
        }

        /// <summary>
        /// The index must lie from 0 to PointCount - 1. The status object in the slot is updated
        /// rather than replaced.
        /// </summary>
        public void WriteAt(int index, CScanData businessCScanData)
        {
            var paletteColor = _cScanDataPaletteConverter.Convert(businessCScanData.Value);
            _paletteIndexes[index] = paletteColor;
            _dataStatuses[index].Update(businessCScanData.Status);
        }

        public void Clear()
        {
            for (int i = 0; i < PointCount; i++)
            {
                _paletteIndexes[i] = 0;
                _dataStatuses[i].Update(ClearedDataStatus);
            }
        }
    }
}
