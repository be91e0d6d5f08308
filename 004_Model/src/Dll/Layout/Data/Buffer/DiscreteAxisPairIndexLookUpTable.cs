/*
 * Builds a table that maps source indices of one discrete axis onto a destination grid. Initialize
 * computes a destination offset and the fractional destination step per source sample. It then
 * walks the source indices in order and groups each run of sources whose truncated destination
 * index is equal into one shared LookUpTableIndexMatch. TryFindDestinationIndex removes the source
 * offset from an absolute source index and returns that shared match.
 */
using System;
using BaseUtil.Net.Math;

namespace Minoza.Model.Layout.Data.Buffer {
    internal class DiscreteAxisPairIndexLookUpTable : IIndexLookUpTable {
        public int SourceCount { get; private set; }

        private int _lastDestinationIndexProcessed;
        /// <summary>
        /// Match being filled while the table is built; each following source that lands on the
        /// same destination is appended to it, so several array slots reference one object.
        /// </summary>
        private LookUpTableIndexMatch _lastMatch;
        private int _destinationOffset;
        private LookUpTableIndexMatch[] _sourceToDestination;
        private int _sourceOffset;

        public void Initialize(
            double sourceStart, double sourceRange, int sourceCount,
            double destinationStart, double destinationRange, double destinationResolution, int destinationCount,
            int sourceOffset) {

            Clear();

            _sourceOffset = sourceOffset;

            // Position of the source start on the destination grid, rounded with step 1; e.g.
            // sourceStart 20, destinationStart 10 and resolution 5 give 2. It is added to every
            // stored destination.
            _destinationOffset = DoubleToInt(sourceStart, destinationStart, destinationResolution);

            var sourcePerDestinationRatio = CalculateSourcePerDestinationRatio(sourceRange, sourceCount, destinationRange,
                destinationCount);

            Initialize(sourceCount, sourcePerDestinationRatio);
        }

        public bool TryFindDestinationIndex(int sourceIndex, out IReadOnlyLookUpTableIndexMatch indexMatch) {
            // Callers pass absolute source indices, but the array is zero-based. Indices before
            // the offset, or at or past SourceCount, return false with a null match.
            int sourceIndexWithoutOffset = sourceIndex - _sourceOffset;

            if (!IsIndexValid(ref _sourceToDestination, sourceIndexWithoutOffset)) {
                indexMatch = null;
                return false;
            }

            indexMatch = _sourceToDestination[sourceIndexWithoutOffset];
            return true;
        }

        private void Clear() {
            _sourceToDestination = null;
            SourceCount = 0;
        }

        private void Initialize(int sourceEntryCount, double sourcePerDestinationRatio) {
            ResizeSourceToDestination(sourceEntryCount);

            // Starts below any truncated index so that the first source always opens a new match.
            _lastDestinationIndexProcessed = int.MinValue;

            double currentRatio = 0;

            // The destination position grows by the ratio for each source. With ratio 0.5 and four
            // sources the positions are 0, 0.5, 1 and 1.5, truncated to 0, 0, 1 and 1, which gives
            // two matches of two sources each.
            for (int currentSourceIndex = 0; currentSourceIndex < sourceEntryCount; currentSourceIndex++) {
                AddEntry(currentRatio, currentSourceIndex);

                currentRatio += sourcePerDestinationRatio;
            }
        }

        private void AddEntry(double destinationIndex, int sourceIndex) {
            int destinationIndexInt = (int)destinationIndex;
            int sourceIndexWithOffset = sourceIndex + _sourceOffset;

            if (destinationIndexInt > _lastDestinationIndexProcessed) {
                int destinationWithOffset = (int)(destinationIndex + _destinationOffset);

                _lastMatch = new LookUpTableIndexMatch(destinationWithOffset, sourceIndexWithOffset);

                _lastDestinationIndexProcessed = destinationIndexInt;
            }
            else {
                _lastMatch.AppendSource(sourceIndexWithOffset);
            }

            _sourceToDestination[sourceIndex] = _lastMatch;
        }

        private void ResizeSourceToDestination(int sourceCount) {
            _sourceToDestination = new LookUpTableIndexMatch[sourceCount];
            SourceCount = sourceCount;
        }

        private static double CalculateSourcePerDestinationRatio(double sourceRange, int sourceCount,
            double destinationRange, int destinationCount) {

            // Each side's data per index is (range + 1) / count. Source range 99 over 100 samples
            // gives 1 and destination range 99 over 50 cells gives 2, so each source advances 0.5
            // destination cells. A destination with zero range and one cell uses sourceCount /
            // destinationCount instead.
            var sourceRatio = CalculateDataPerIndex(sourceRange, sourceCount);
            var destinationRatio = GetIsEmpty(destinationRange, destinationCount) ?
                (double)sourceCount / destinationCount : CalculateDataPerIndex(destinationRange, destinationCount);

            return sourceRatio / destinationRatio;
        }

        private static bool GetIsEmpty(double range, int count) {
            return Comparison.AreApproximatelyEqual(range, 0d) && count == 1;
        }

        private static double CalculateDataPerIndex(double range, double count) {
            return (range + 1) / count;
        }

        private static bool IsIndexValid(ref LookUpTableIndexMatch[] matches, int index) {
            return (index >= 0) && (index < matches.Length);
        }

        private static int DoubleToInt(double value, double start, double resolution) {
            return (int)Rounding.RoundToResolutionLikeMXU42((value - start) / resolution, 1d);
        }
    }
}
