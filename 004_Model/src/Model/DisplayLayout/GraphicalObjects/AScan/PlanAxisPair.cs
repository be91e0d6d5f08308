/*
 * Keeps the horizontal and vertical axes of a 2D view at equal data per pixel by widening the
 * range of the finer axis to the coarser axis's scale. The adjustment is recomputed whenever
 * either side reports a change.
 */
using System;

namespace Minoza.Model.Layout
{
    internal class PlanAxisPair : IDisposable
    {
        private AxisValueAndPixelPair _horizontalPair;
        private AxisValueAndPixelPair _verticalPair;

        public PlanAxisPair(AxisValueAndPixelPair horizontalPair, AxisValueAndPixelPair verticalPair)
        {
            _horizontalPair = horizontalPair;
            _verticalPair = verticalPair;

            _horizontalPair.LimitsChanged += OnLimitsChanged;
            _verticalPair.LimitsChanged += OnLimitsChanged;

            UpdateRatioAdjustments();
        }

        public void Dispose()
        {
            if (_horizontalPair != null)
            {
                _horizontalPair.LimitsChanged -= OnLimitsChanged;
                _horizontalPair.Dispose();
                _horizontalPair = null;
            }

            if (_verticalPair != null)
            {
                _verticalPair.LimitsChanged -= OnLimitsChanged;
                _verticalPair.Dispose();
                _verticalPair = null;
            }
        }

        /// <summary>
        /// Example: the horizontal axis has 100 over 200 pixels (0.5) and the vertical axis 100
        /// over 100 pixels (1.0). The worst ratio is 1.0, so the horizontal axis gets ratio 2,
        /// giving an adjusted range of 200 at 1.0 per pixel, and the vertical axis gets ratio 1 and
        /// stays unchanged. The ratios read the raw Range, so repeated calls do not compound.
        /// </summary>
        public void UpdateRatioAdjustments()
        {
            // Skipped when either side has a non-positive pixel length or range, which avoids
            // dividing by zero.
            if (!_horizontalPair.HasValidRatio || !_verticalPair.HasValidRatio)
            {
                return;
            }

            double horizontalRatio = _horizontalPair.GetDataPerPixelRatio();
            double verticalRatio = _verticalPair.GetDataPerPixelRatio();
            double worst = Math.Max(horizontalRatio, verticalRatio);
            double fromVerticalToMatchWorst = worst / horizontalRatio;
            double fromHorizontalToMatchWorst = worst / verticalRatio;
            _horizontalPair.ApplyAdjustmentRatio(fromVerticalToMatchWorst);
            _verticalPair.ApplyAdjustmentRatio(fromHorizontalToMatchWorst);
        }

        private void OnLimitsChanged(object sender, EventArgs eventArgs)
        {
            UpdateRatioAdjustments();
        }
    }
}
