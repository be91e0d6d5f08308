/*
 * Snaps a window to the sample grid of a discrete source axis. The window must lie inside the
 * source limits, or InvalidOperationException is thrown. The whole-sample counts from the source
 * start to the window start, and from the window end to the source end, are truncated, which
 * widens the window outward to the enclosing samples. The start count is also returned as the
 * window's index offset into the source.
 */
using System;
using BaseUtil.Net.Data;
using BaseUtil.Net.Math;

namespace Minoza.Model.Layout.Data.Buffer {
    internal static class WindowAlignedOnSourceResolutionAxis {
        private const string WindowMustBeInsideSourceLimitsMessage = "Window limits must be inside source limits.";

        public static void CalculateAlignedLimits(IReadOnlyDiscreteAxis source, double windowStart, double windowEnd,
            out double alignedWindowStart, out double alignedWindowEnd, out int windowOffset) {
            EnsureWindowIsInsideSource(source, windowStart, windowEnd);

            CalculateAlignedLimitsNoValidation(source, windowStart, windowEnd, out alignedWindowStart, out alignedWindowEnd,
                out windowOffset);
        }

        private static void EnsureWindowIsInsideSource(IReadOnlyAxis source, double windowStart, double windowEnd) {
            if (IsWindowAxisInsideSourceAxis(source, windowStart, windowEnd)) {
                return;
            }

            throw new InvalidOperationException(WindowMustBeInsideSourceLimitsMessage);
        }

        private static void CalculateAlignedLimitsNoValidation(IReadOnlyDiscreteAxis source, double windowStart, double windowEnd,
            out double alignedWindowStart, out double alignedWindowEnd, out int offset) {

            var resolution = source.Resolution;

            // Example: a source from 0 to 10 with resolution 1 and 11 samples, and a window from
            // 2.5 to 7.2. The start count is 2 and the end count is (int)2.8 = 2, so the aligned
            // count is 7, with the aligned start at index 2 and the end at index 8.
            int deltaStartCount = CalculateDeltaCount(windowStart, source.Start, resolution);
            offset = deltaStartCount;

            int deltaEndCount = CalculateDeltaCount(windowEnd, source.End, resolution);
            var alignedCount = CalculateAlignedCount(source, deltaStartCount, deltaEndCount);

            alignedWindowStart = CalculateAlignedStart(source, deltaStartCount);
            alignedWindowEnd = CalculateAlignedEnd(source, deltaStartCount, alignedCount);
        }

        private static int CalculateAlignedCount(IReadOnlyDiscreteAxis source, int deltaStartCount, int deltaEndCount) {
            return source.Count - deltaStartCount - deltaEndCount;
        }

        private static double CalculateAlignedStart(IDiscreteToRealConverter source, int deltaStart) {
            return source.ToDouble(deltaStart);
        }

        private static double CalculateAlignedEnd(IDiscreteToRealConverter source, int deltaStartCount, int alignedCount) {
            int alignedEndIndex = alignedCount - 1;

            return source.ToDouble(deltaStartCount + alignedEndIndex);
        }

        private static int CalculateDeltaCount(double first, double second, double resolution) {
            // Truncation toward zero keeps a partial sample inside the window instead of dropping
            // it.
            return (int)(Math.Abs(first - second) / resolution);
        }

        private static bool IsWindowAxisInsideSourceAxis(IReadOnlyAxis source, double windowStart, double windowEnd) {
            double start = source.Start;
            double end = source.End;

            return IsInsideLimits(windowStart, start, end) && IsInsideLimits(windowEnd, start, end);
        }

        private static bool IsInsideLimits(double value, double start, double end) {
            return Comparison.IsGreaterThanOrEqual(value, start) && Comparison.IsSmallerThanOrEqual(value, end);
        }
    }
}
