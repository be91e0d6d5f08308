using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using Minoza.BusinessCore.Data;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// This class provides all the two dimensional lines and axes for a large dataset representing an end scan.
    /// The main difference to a classical scan is the inconsistency of the coordinates on each line.
    /// Every column of the data collection is mapped to its own line.
    /// <remarks>
    /// <see cref="XAxis"/> shows the index axis. <see cref="YAxis"/> shows the depth axis.
    /// </remarks>
    /// </summary>
    public sealed class TotalFocusingMethodEndScanCycle : ITwoDimensionalCycleWithPalette
    {
        /// <summary>
        /// Keyed by the column id cast to int, matching each line's Id.
        /// </summary>
        private readonly CovariantDictionary<int, ITwoDimensionalLineWithPalette, TotalFocusingMethodEndScanTwoDimensionalLineWithPalette> _lines;
        private readonly BusinessAxisAdapter _xAxis;
        private readonly BusinessAxisAdapter _yAxis;
        private readonly float _amplitudePaletteStart;
        private readonly float _amplitudePaletteEnd;
        /// <summary>
        /// One cached enumerator over the line values is rewound on each update. AllocateDataSets
        /// creates a new one whenever _lines is refilled.
        /// </summary>
        private IEnumerator<TotalFocusingMethodEndScanTwoDimensionalLineWithPalette> _lineEnumerator;
        /// <summary>
        /// Starts at 0, and the constructor does not set it. The first UpdateSource with a non-zero
        /// configuration number therefore rebuilds every line, even though the constructor has just
        /// allocated them.
        /// </summary>
        private ulong _lastProcessedConfigurationNumber;

        /// <summary>Combination of a X-values Y-values pair called Lines, key is the unique identifier of the lines</summary>
        public IReadOnlyDictionary<int, ITwoDimensionalLineWithPalette> Lines => _lines;

        /// <summary>The index axis of the scan</summary>
        public IAxis XAxis => _xAxis;

        /// <summary>The depth axis of the scan</summary>
        public IAxis YAxis => _yAxis;

        /// <summary>
        /// Builds one line per key in the collection and keeps the collection's index and depth
        /// axes as X and Y.
        /// </summary>
        public TotalFocusingMethodEndScanCycle(IVolumetricPolylineDataCollection volumetricPolylineDataCollection, float amplitudePaletteStart, float amplitudePaletteEnd)
        {
            volumetricPolylineDataCollection.ThrowIfNull(nameof(volumetricPolylineDataCollection));

            _amplitudePaletteStart = amplitudePaletteStart;
            _amplitudePaletteEnd = amplitudePaletteEnd;

            _xAxis = new BusinessAxisAdapter(volumetricPolylineDataCollection.IndexAxis);
            _yAxis = new BusinessAxisAdapter(volumetricPolylineDataCollection.DepthAxis);

            var count = volumetricPolylineDataCollection.Count;
            _lines = new CovariantDictionary<int, ITwoDimensionalLineWithPalette, TotalFocusingMethodEndScanTwoDimensionalLineWithPalette>(count);

            AllocateDataSets(volumetricPolylineDataCollection);
        }

        /// <summary> Takes the current business object to update the business object it is connected to. </summary>
        public void UpdateSource(IVolumetricPolylineDataCollection volumetricPolylineDataCollection)
        {
            // The axes are refreshed on every update, whether the lines are rebuilt or only
            // updated.
            UpdateAxes(volumetricPolylineDataCollection);

            // A new configuration number means the set of columns may differ. In that case the
            // lines are rebuilt instead of being refreshed in place.
            if (ColumnsHaveChanged(volumetricPolylineDataCollection))
            {
                ResizeDataSets(volumetricPolylineDataCollection);
                // Recorded only after a rebuild, so a failed rebuild is retried on the next
                // update.
                _lastProcessedConfigurationNumber = volumetricPolylineDataCollection.ConfigurationNumber;
            }
            else
            {
                UpdateDataSets(volumetricPolylineDataCollection);
            }

        }

        /// <inheritdoc />
        public void Dispose()
        {
            DisposeEnumerator();
        }

        private void UpdateDataSets(IVolumetricPolylineDataCollection volumetricPolylineDataCollection)
        {
            // The cached enumerator is rewound before each pass, because the previous pass left it
            // at the end.
            _lineEnumerator.Reset();
            while (_lineEnumerator.MoveNext())
            {
                _lineEnumerator.Current?.UpdateSource(volumetricPolylineDataCollection);
            }
        }

        private void UpdateAxes(IVolumetricPolylineDataCollection volumetricPolylineDataCollection)
        {
            _xAxis.Update(volumetricPolylineDataCollection.IndexAxis);
            _yAxis.Update(volumetricPolylineDataCollection.DepthAxis);
        }

        private void ResizeDataSets(IVolumetricPolylineDataCollection volumetricPolylineDataCollection)
        {
            // The order matters: the lines are cleared, the old enumerator is disposed, and
            // AllocateDataSets then fills the lines and creates a fresh enumerator over the new
            // contents.
            _lines.Clear();
            DisposeEnumerator();
            AllocateDataSets(volumetricPolylineDataCollection);
        }

        private void AllocateDataSets(IVolumetricPolylineDataCollection volumetricPolylineDataCollection)
        {
            foreach (var columnId in volumetricPolylineDataCollection.Keys)
            {
                var line = new TotalFocusingMethodEndScanTwoDimensionalLineWithPalette(columnId, volumetricPolylineDataCollection, _amplitudePaletteStart, _amplitudePaletteEnd);
                _lines.Add((int)columnId, line);
            }

            _lineEnumerator = _lines.Values.GetEnumerator();
        }

        private bool ColumnsHaveChanged(IVolumetricPolylineDataCollection volumetricPolylineDataCollection)
        {
            if (_lastProcessedConfigurationNumber != volumetricPolylineDataCollection.ConfigurationNumber)
            {
                return true;
            }

            return false;
        }

        private void DisposeEnumerator()
        {
            _lineEnumerator?.Dispose();
            _lineEnumerator = null;
        }

    }
}
