/*
 * Turns a batch of changed data items into the destination columns and rows that must be updated.
 * For each axis, Update first finds the smallest and largest source index among the items that
 * pass that axis's index filter. It then walks every source index in that span through the axis's
 * look-up table and keeps each destination match once. DirtyColumns and DirtyRows are lazy
 * sequences: the span is fixed when Update runs, but the tables are read only when the sequences
 * are enumerated.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.MemoryZone;
using Minoza.BusinessCore.Data.Buffer;

namespace Minoza.Model.Layout.Data.Buffer {
    internal class UniqueDirtyIndexMatches {
        /// <summary>
        /// A first index above the last marks an empty span, so a reset span with no accepted items
        /// yields no matches.
        /// </summary>
        private const int FirstIndexResetValue = int.MaxValue;
        private const int LastIndexResetValue = int.MinValue;

        private int _firstDirtySourceXIndex;
        private int _lastDirtySourceXIndex;
        private int _firstDirtySourceYIndex;
        private int _lastDirtySourceYIndex;

        public IEnumerable<IReadOnlyLookUpTableIndexMatch> DirtyColumns { get; private set; }
        public IEnumerable<IReadOnlyLookUpTableIndexMatch> DirtyRows { get; private set; }

        public void Update(IEnumerable<ITwoDimensionalPositionedCScanData> changedDataCollection,
            IndexRange xIndexFilter, IIndexLookUpTable xIndexLookUpTable,
            IndexRange yIndexFilter, IIndexLookUpTable yIndexLookUpTable) {

            UpdateUniqueDirtyIndexOnSource(changedDataCollection, xIndexFilter, yIndexFilter);
            UpdateUniqueDirtyIndexOnDestinations(xIndexLookUpTable, yIndexLookUpTable);
        }

        private void UpdateUniqueDirtyIndexOnSource(IEnumerable<ITwoDimensionalPositionedCScanData> changedDataCollection,
            IndexRange xIndexFilter, IndexRange yIndexFilter) {

            ResetDirtySourceIndexes();

            foreach (ITwoDimensionalPositionedCScanData data in changedDataCollection) {
                AppendIndexes(data, xIndexFilter, yIndexFilter);
            }
        }

        private void ResetDirtySourceIndexes() {
            ResetIndexes(ref _firstDirtySourceXIndex, ref _lastDirtySourceXIndex);
            ResetIndexes(ref _firstDirtySourceYIndex, ref _lastDirtySourceYIndex);
        }

        private void AppendIndexes(ITwoDimensionalPositionedCScanData data, IndexRange xIndexFilter, IndexRange yIndexFilter) {
            AppendIndexes(data.IndexOnXAxis, xIndexFilter, ref _firstDirtySourceXIndex, ref _lastDirtySourceXIndex);
            AppendIndexes(data.IndexOnYAxis, yIndexFilter, ref _firstDirtySourceYIndex, ref _lastDirtySourceYIndex);
        }

        private void UpdateUniqueDirtyIndexOnDestinations(IIndexLookUpTable xIndexLookUpTable, IIndexLookUpTable yIndexLookUpTable) {
            DirtyColumns = GetUniqueDirtyIndexOnDestinations(_firstDirtySourceXIndex, _lastDirtySourceXIndex, xIndexLookUpTable);
            DirtyRows = GetUniqueDirtyIndexOnDestinations(_firstDirtySourceYIndex, _lastDirtySourceYIndex, yIndexLookUpTable);
        }

        private static void ResetIndexes(ref int first, ref int last) {
            first = FirstIndexResetValue;
            last = LastIndexResetValue;
        }

        private static void AppendIndexes(int index, IndexRange indexFilter, ref int first, ref int last) {
            // index already in range
            if (index >= first && index <= last) {
                return;
            }

            if (!indexFilter.Contains(index)) {
                return;
            }

            // The filter is checked only for indices outside the current span. Indices 5, 9 and 7
            // give the span 5 to 9; 7 is skipped because the span already covers it.
            first = Math.Min(first, index);
            last = Math.Max(last, index);
        }

        private static IEnumerable<IReadOnlyLookUpTableIndexMatch> GetUniqueDirtyIndexOnDestinations(
            int firstDirtySourceIndex, int lastDirtySourceIndex, IIndexLookUpTable indexLookUpTable) {

            int lastDirtyDestinationIndex = LastIndexResetValue;

            // Every index in the span is visited, including unchanged ones that lie between dirty
            // ones; indices the table does not hold are skipped.
            for (int sourceIndex = firstDirtySourceIndex; sourceIndex <= lastDirtySourceIndex; sourceIndex++) {
                IReadOnlyLookUpTableIndexMatch match;
                if (!indexLookUpTable.TryFindDestinationIndex(sourceIndex, out match)) {
                    continue;
                }

                int destinationIndex = match.Destination;

                // Consecutive sources that share a destination yield their match only once. This
                // relies on destinations not decreasing as the source index grows, which is how
                // DiscreteAxisPairIndexLookUpTable builds them.
                if (destinationIndex <= lastDirtyDestinationIndex) {
                    continue;
                }

                lastDirtyDestinationIndex = destinationIndex;

                yield return match;
            }
        }
    }
}
