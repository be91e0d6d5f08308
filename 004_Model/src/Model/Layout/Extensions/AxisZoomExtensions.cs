/*
 * Moves an axis zoom window so that a value, or a min to max range, becomes visible. The window
 * keeps its width where it can and only slides. A margin equal to percentageFromEnd times the
 * window width is left past the value that caused the move.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;
using System;

namespace Minoza.Model.Layout.Extensions
{
    internal static class AxisZoomExtensions
    {
        public static void KeepValueInZoom(this IAxisZoom axisZoom, double value, double percentageFromEnd = 0)
        {
            // Example: with zoom 0 to 10, value 12 and percentageFromEnd 0.1, the width is 10, the
            // end becomes 13 and the start becomes 3.
            var zoomInterval = axisZoom.ZoomEnd.Value - axisZoom.ZoomStart.Value;

            if (value > axisZoom.ZoomEnd.Value)
            {
                axisZoom.ZoomEnd.Value = value + zoomInterval * percentageFromEnd;
                axisZoom.ZoomStart.Value = axisZoom.ZoomEnd.Value - zoomInterval;
            }
            else if (value < axisZoom.ZoomStart.Value)
            {
                axisZoom.ZoomStart.Value = value - zoomInterval * percentageFromEnd;
                axisZoom.ZoomEnd.Value = axisZoom.ZoomStart.Value + zoomInterval;
            }
        }

        public static void KeepValuesInZoom(this IAxisZoom axisZoom, double min, double max, double percentageFromEnd = 0)
        {
            // If the range already fits inside the window, nothing changes.
            if (max <= axisZoom.ZoomEnd.Value && min >= axisZoom.ZoomStart.Value)
            {
                return;
            }

            // The width grows to max minus min when the range is wider than the window. For
            // example, zoom 0 to 10 with min 5 and max 25 gives width 20, end 25 and start 5.
            var zoomInterval = Math.Max(axisZoom.ZoomEnd.Value - axisZoom.ZoomStart.Value, max - min);
            if (max > axisZoom.ZoomEnd.Value)
            {
                axisZoom.ZoomEnd.Value = max + zoomInterval * percentageFromEnd;
                axisZoom.ZoomStart.Value = axisZoom.ZoomEnd.Value - zoomInterval;
            }

            // This runs after the max branch, so when both ends fall outside the window, min
            // decides the final position.
            if (min < axisZoom.ZoomStart.Value)
            {
                axisZoom.ZoomStart.Value = min - zoomInterval * percentageFromEnd;
                axisZoom.ZoomEnd.Value = axisZoom.ZoomStart.Value + zoomInterval;
            }
        }
    }
}
