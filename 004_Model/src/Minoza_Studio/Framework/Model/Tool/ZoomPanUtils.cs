using System;
using BaseUtil.Net.Math;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Utility class defining default zoom/pan factors.
    /// </summary>
    public static class ZoomPanUtils
    {
        /// <summary>
        /// The default zoom factor (without zoom).
        /// </summary>
        public const double DefaultZoomFactor = 1d;

        /// <summary>
        /// The minimum possible value for the <see cref="IFlip.ZoomFactor"/>.
        /// </summary>
        public const double MinimumZoomFactor = 1d;

        /// <summary>
        /// The maximum possible value for the <see cref="IFlip.ZoomFactor"/>.
        /// </summary>
        public const double MaximumZoomFactor = 10000d;

        /// <summary>
        /// The default pan factor (no pan).
        /// </summary>
        public const double DefaultPanFactor = 0.5d;

        /// <summary>
        /// The minimum possible value for the <see cref="IViewport.PanFactorX"/> and
        /// <see cref="IViewport.PanFactorY"/>.
        /// </summary>
        public const double MinimumPanFactor = 0d;

        /// <summary>
        /// The maximum possible value for the <see cref="IViewport.PanFactorX"/> and
        /// <see cref="IViewport.PanFactorY"/> properties.
        /// </summary>
        public const double MaximumPanFactor = 1d;

        /// <summary>
        /// Helper method to check if a zoom factor is valid.
        /// </summary>
        /// <param name="factor">The factor to check.</param>
        /// <returns>True if valid; otherwise, false.</returns>
        public static bool IsZoomFactorValid(double factor)
        {
            // Both bounds are inclusive and compared with tolerance, so 1 and 10000 are valid.
            return Comparison.IsGreaterThanOrEqual(factor, MinimumZoomFactor) &&
                   Comparison.IsSmallerThanOrEqual(factor, MaximumZoomFactor);
        }

        /// <summary>
        /// Throws an ArgumentException if the provided zoom factor is invalid.
        /// </summary>
        /// <param name="zoomFactor">The zoom factor to check.</param>
        public static void EnsureZoomFactorIsValid(double zoomFactor)
        {
            if (!IsZoomFactorValid(zoomFactor))
            {
                throw new ArgumentException(string.Format(
                    "Invalid zoom factor '{0}'. Expected values must be between '{1}' and '{2}'.",
                    zoomFactor, MinimumZoomFactor, MaximumZoomFactor),
                    "zoomFactor");
            }
        }

        /// <summary>
        /// Helper method to check if a pan factor is valid.
        /// </summary>
        /// <param name="factor">The factor to check.</param>
        /// <returns>True if valid; otherwise, false.</returns>
        public static bool IsPanFactorValid(double factor)
        {
            return Comparison.IsGreaterThanOrEqual(factor, MinimumPanFactor) &&
                   Comparison.IsSmallerThanOrEqual(factor, MaximumPanFactor);
        }

        /// <summary>
        ///  Throws an ArgumentException if the provided pan factor is invalid.
        /// </summary>
        /// <param name="panFactor">The factor to check.</param>
        public static void EnsurePanFactorIsValid(double panFactor)
        {
            if (!IsPanFactorValid(panFactor))
            {
                throw new ArgumentException(string.Format(
                    "Invalid pan factor '{0}'. Expected values must be between '{1}' and '{2}'.",
                    panFactor, MinimumPanFactor, MaximumPanFactor),
                    "panFactor");
            }
        }

        /// <summary>
        /// Helper method to check if the provided zoom and pan factors are valid.
        /// </summary>
        /// <param name="zoomFactor">The zoom factor to check.</param>
        /// <param name="panFactor">The pan factor to check.</param>
        /// <returns>True if valid; otherwise, false.</returns>
        public static bool AreZoomAndPanFactorValid(double zoomFactor, double panFactor)
        {
            return IsZoomFactorValid(zoomFactor) && IsPanFactorValid(panFactor);
        }

        /// <summary>
        /// Throws an <see cref="ArgumentException"/> if the provided zoom or pan factors are invalid.
        /// </summary>
        /// <param name="zoomFactor">The zoom factor to check.</param>
        /// <param name="panFactor">The pan factor to check.</param>
        public static void EnsureZoomAndPanFactorAreValid(double zoomFactor, double panFactor)
        {
            if (!AreZoomAndPanFactorValid(zoomFactor, panFactor))
            {
                throw new ArgumentException("Invalid zoom and/or pan factor.");
            }
        }

        /// <summary>
        /// Calculate the width of a axis with a zoom factor where
        /// the "zoomedWidth" = "originalWidth" / zoomFactor.
        /// </summary>
        /// <param name="start">The start position of the original axis.</param>
        /// <param name="end">The end position of the original axis.</param>
        /// <param name="zoomedStart">The start position of the zoomed axis.</param>
        /// <param name="zoomedEnd">The end position of the zoomed axis.</param>
        /// <returns>The zoom factor applied on the axis.</returns>
        public static double CalculateZoomFactor(double start, double end, double zoomedStart, double zoomedEnd)
        {
            // Ranges are signed. An axis and a zoomed axis that are both reversed still give a
            // positive ratio.
            var range = end - start;
            var zoomedRange = zoomedEnd - zoomedStart;

            return CalculateZoomFactor(range, zoomedRange);
        }

        /// <summary>
        /// Calculate the width of a axis with a zoom factor where
        /// the "zoomedWidth" = "originalWidth" / zoomFactor.
        /// </summary>
        /// <param name="range">The original range of the axis.</param>
        /// <param name="zoomedRange">The range of the zoomed axis.</param>
        /// <returns>The zoom factor applied on the axis.</returns>
        public static double CalculateZoomFactor(double range, double zoomedRange)
        {
            // We cannot divide by 0
            // Since the zoomedRange could be "0" after a clip, the zoom factor can not be calculated.
            if (Comparison.AreApproximatelyEqual(zoomedRange, 0))
            {
                // A zero zoomed range cannot be divided by, so the result is no zoom.
                return MinimumZoomFactor;
            }

            // For example, a range of 100 with a zoomed range of 25 gives 4. A zoomed range wider
            // than the original gives a ratio below 1, which is clipped to 1.
            return Clipping.Clip(range / zoomedRange, MinimumZoomFactor, MaximumZoomFactor);
        }

        /// <summary>
        /// Calculate the pan factor on a axis.
        /// </summary>
        /// <param name="start">The range of the axis</param>
        /// <param name="end">The zoomed range of the axis.</param>
        /// <param name="zoomedStart">The start position of the zoomed axis.</param>
        /// <param name="zoomedEnd">The end position of the zoomed axis.</param>
        /// <returns></returns>
        public static double CalculatePanFactor(double start, double end, double zoomedStart, double zoomedEnd)
        {
            var range = end - start;
            var zoomedRange = zoomedEnd - zoomedStart;
            // Overflow is the part of the axis that lies outside the zoomed window. For example,
            // axis 0..100 with window 30..80 gives overflow 50 and a pan of (30 - 0) / 50 = 0.6.
            var overflow = range - zoomedRange;

            // Since we cannot know the value of Pos when zoomedRange=range,
            // we always return {0.5}; case for default value
            if (Comparison.AreApproximatelyEqual(overflow, 0))
            {
                return 0.5;
            }

            return Clipping.Clip((zoomedStart - start) / overflow, MinimumPanFactor, MaximumPanFactor);
        }

        /// <summary>
        /// Calculate the zoomed value according to the provided zoomFactor and panFactor.
        /// </summary>
        /// <param name="start">The start of the original axis.</param>
        /// <param name="end">The end of the original axis.</param>
        /// <param name="zoomFactor">The amount of zoom to apply on the axis.</param>
        /// <param name="panFactor">The vertical position of the zoomed value.</param>
        /// <param name="zoomedStart">The zoomed start value.</param>
        /// <param name="zoomedEnd">The zoomed end value.</param>
        public static void CalculateZoomedLimitsFromLimitsAndFactors(
            double start, double end,
            double zoomFactor, double panFactor,
            out double zoomedStart, out double zoomedEnd)
        {
            // Throws ArgumentException before any arithmetic when either factor is out of range.
            EnsureZoomAndPanFactorAreValid(zoomFactor, panFactor);

            var range = end - start;
            var zoomedRange = range / zoomFactor;
            // A pan of 0 aligns the window with start and a pan of 1 aligns it with end. For
            // example, axis 0..100 with zoom 4 and pan 0.5 gives a window of 25, an overflow of
            // 37.5, and limits 37.5..62.5.
            var overFlow = (range - zoomedRange)*panFactor;

            zoomedStart = start + overFlow;
            zoomedEnd = zoomedStart + zoomedRange;
        }

        /// <summary>
        /// Calculate the zoomed center for a given axis.
        /// </summary>
        /// <param name="start">The start of the original axis.</param>
        /// <param name="end">The end of the original axis.</param>
        /// <param name="zoomFactor">The amount of zoom to apply on the axis.</param>
        /// <param name="panFactor">The vertical position of the zoomed value.</param>
        /// <returns>The zoomed center.</returns>
        public static double CalculateZoomedCenter(
            double start, double end,
            double zoomFactor, double panFactor)
        {
            // Throws ArgumentException for an out-of-range zoom or pan factor. For example, axis
            // 0..100 with zoom 4 and pan 0.5 gives a center of 50.
            double zoomedStart, zoomedEnd;
            CalculateZoomedLimitsFromLimitsAndFactors(start, end, zoomFactor, panFactor, out zoomedStart, out zoomedEnd);
            return CalculateCenter(zoomedStart, zoomedEnd);
        }

        /// <summary>
        /// Calculate the pan factor from a given center, for a specified limit of range.
        /// </summary>
        /// <param name="zoomFactor">The zoom factor.</param>
        /// <param name="center">The center from which to deduce the pan factor.</param>
        /// <param name="axisStart">The axis start.</param>
        /// <param name="axisEnd">The axis end.</param>
        /// <returns>The pan factor.</returns>
        public static double GetPanFromCenter(double zoomFactor, double center, double axisStart, double axisEnd)
        {
            // At zoom 1 the window fills the axis and the overflow is 0, so the method returns 0
            // rather than dividing by zero.
            if (Comparison.AreApproximatelyEqual(zoomFactor, MinimumZoomFactor))
            {
                return 0;
            }

            double range = axisEnd - axisStart;
            double zoomRange = range/zoomFactor;
            double overFlow = range - zoomRange;

            // For example, axis 0..100 with zoom 4 and center 50 gives a window of 25, an overflow
            // of 75, and (50 - 0 - 12.5) / 75 = 0.5. Centers too close to either end are clipped
            // to 0 or 1.
            return Clipping.Clip((center - axisStart - zoomRange/2)/overFlow, 0d, 1d);
        }

        /// <summary>
        /// Calculate a center for a given range [<paramref name="start"/> - <paramref name="end"/>].
        /// </summary>
        /// <param name="start">The start of the range.</param>
        /// <param name="end">The end of the range.</param>
        /// <returns></returns>
        private static double CalculateCenter(double start, double end)
        {
            // This is the midpoint. For example, 37.5..62.5 gives 50.
            double range = end - start;
            double center = range/2;
            return start + center;
        }
    }
}
