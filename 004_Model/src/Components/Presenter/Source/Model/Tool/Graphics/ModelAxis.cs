using System;
using BaseUtil.Net.Data;
using BaseUtil.Net.Math;
using Minoza.Model.Data;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Minoza.Model.Tool;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Manage the zoom on the axis:
    ///  - To map zoom and pan factors on the axis limit with the ZoomPanUtils functions.
    ///  - To maintain the availability of the zoom and pan according to [SD-1842]
    /// </summary>
    internal sealed class ModelAxis : IModelAxis, IDisposable
    {
        public IReadOnlyDiscreteAxis Limits { get; }
        public IReadOnlyAxis ZoomedLimits
        {
            get { return _zoomedAxis; }
        }

        public IZoomPan Zoom
        {
            get { return _zoomPan; }
        }

        private readonly DiscreteAxis _zoomedAxis;
        private readonly ZoomPan _zoomPan;
        private readonly AxisType _axisType;
        private readonly IZoomAvailabilityRules _zoomAvailabilityRules;
        private double _lastUpdatedZoomPanStart;
        private double _lastUpdatedZoomPanEnd;

        public ModelAxis(IReadOnlyDiscreteAxis sourceAxis, IZoomAvailabilityRules zoomAvailabilityRules, AxisType axisType)
        {
            Limits = sourceAxis;
            _zoomedAxis = new DiscreteAxis(sourceAxis);
            _axisType = axisType;
            _zoomAvailabilityRules = zoomAvailabilityRules;
            _zoomPan = new ZoomPan(1.0, 0.5, true);
            // Starting from the source limits means that an adjustment made while zoom is still
            // 1.0 only refreshes these stored limits.
            _lastUpdatedZoomPanStart = sourceAxis.Start;
            _lastUpdatedZoomPanEnd = sourceAxis.End;
            Subscribe();
        }

        #region IDisposable Support

        public void Dispose()
        {
            UnSubscribe();
        }
        #endregion
        /// <summary>
        /// Order matters. A reset happens first, so an axis that just lost availability keeps the
        /// reset factors and skips adjustment. The zoomable flag is updated last, after any reset.
        /// </summary>
        public void UpdateZoomPan(bool adjustFromPreviousLimits)
        {
            bool hasResetFactors = TryResetZoomPan();

            if (adjustFromPreviousLimits && !hasResetFactors)
            {
                AdjustZoomPanFromLimits();
            }

            UpdateIsZoomable();
        }

        /// <summary>
        /// Both source-limit changes and factor changes recompute the zoomed axis. Dispose must
        /// detach these same three handlers.
        /// </summary>
        private void Subscribe()
        {
            Limits.Changed += OnSourceAxisOnChanged;
            _zoomPan.ZoomFactor.ValueChanged += OnZoomOrPanFactorOnValueChanged;
            _zoomPan.PanFactor.ValueChanged += OnZoomOrPanFactorOnValueChanged;
        }

        private void UnSubscribe()
        {
            Limits.Changed -= OnSourceAxisOnChanged;
            _zoomPan.ZoomFactor.ValueChanged -= OnZoomOrPanFactorOnValueChanged;
            _zoomPan.PanFactor.ValueChanged -= OnZoomOrPanFactorOnValueChanged;
        }

        private void OnSourceAxisOnChanged(object obj)
        {
            UpdateZoomedAxis();
        }

        private void OnZoomOrPanFactorOnValueChanged(object sender, EventArgs e)
        {
            UpdateZoomedAxis();
        }

        private void UpdateZoomedAxis()
        {
            double startZoom;
            double endZoom;
            CalculateZoomLimits(out startZoom, out endZoom);

            _zoomedAxis.ResizeEnd(startZoom, endZoom);
        }

        private void CalculateZoomLimits(out double start, out double end)
        {
            var sourceStart = Limits.Start;
            var sourceEnd = Limits.End;
            var zoomFactor = _zoomPan.ZoomFactor.Value;
            var panFactor = _zoomPan.PanFactor.Value;
            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(
                sourceStart,
                sourceEnd,
                zoomFactor,
                panFactor,
                out start,
                out end);
        }

        /// <summary>
        /// SetZoomable is called only when availability differs from the current flag.
        /// </summary>
        private void UpdateIsZoomable()
        {
            var newIsZoomable = IsAvailable();
            var oldIsZoomable = _zoomPan.IsZoomable.Value;
            if (newIsZoomable != oldIsZoomable)
            {
                _zoomPan.SetZoomable(newIsZoomable);
            }
        }

        /// <summary>
        /// Returns true only when the axis was zoomable and is no longer available. An axis that is
        /// already non-zoomable is never reset here, and IsZoomable stays true until
        /// UpdateIsZoomable runs.
        /// </summary>
        private bool TryResetZoomPan()
        {
            var oldIsZoomable = _zoomPan.IsZoomable.Value;
            if (!oldIsZoomable)
            {
                return false;
            }

            var newIsZoomable = IsAvailable();
            if (!newIsZoomable)
            {
                _zoomPan.Reset();
            }

            return !newIsZoomable;
        }

        private void AdjustZoomPanFromLimits()
        {
            // If the zoom is not available or activated, do nothing
            if (!_zoomPan.IsZoomable.Value)
            {
                return;
            }

            // Avoid update with invalid source limits
            if (Comparison.AreApproximatelyEqual(Limits.Start, Limits.End))
            {
                return;
            }

            // As soon as there is a zoom, we need to remember the limits to be able to adjust them later.
            // The only case we can forget about them is when the zoom is back to 100%.
            if (Comparison.AreApproximatelyEqual(_zoomPan.ZoomFactor.Value, 1.0))
            {
                _lastUpdatedZoomPanStart = Limits.Start;
                _lastUpdatedZoomPanEnd = Limits.End;
                return;
            }

            // If the limits were not changed since the last ZoomPan update, then nothing to do
            if (Comparison.AreApproximatelyEqual(_lastUpdatedZoomPanStart, Limits.Start)
                && Comparison.AreApproximatelyEqual(_lastUpdatedZoomPanEnd, Limits.End))
            {
                return;
            }

            // Calculate the old discrete limits from the last ZoomPan update using the current factors
            // clip this old limits to avoid to zoom outside and create a swap
            double oldLimitsZoomStart;
            double oldLimitsZoomEnd;
            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(
                _lastUpdatedZoomPanStart,
                _lastUpdatedZoomPanEnd,
                _zoomPan.ZoomFactor.Value,
                _zoomPan.PanFactor.Value,
                out oldLimitsZoomStart,
                out oldLimitsZoomEnd);
            // Clipping keeps the old window inside the new limits. For example, a 40..60 window
            // with limits shrinking from 0..100 to 0..50 becomes 40..50 before the new factors are
            // computed.
            double oldLimitsZoomStartClipped = Clipping.Clip(oldLimitsZoomStart, Limits.Start, Limits.End);
            double oldLimitsZoomEndClipped = Clipping.Clip(oldLimitsZoomEnd, Limits.Start, Limits.End);

            // Use these discrete limits, calculate new zoom and pan factors to apply the old zoom in the new limit
            double newZoomFactor = ZoomPanUtils.CalculateZoomFactor(Limits.Start, Limits.End,
                oldLimitsZoomStartClipped, oldLimitsZoomEndClipped);
            double newPanFactor = ZoomPanUtils.CalculatePanFactor(Limits.Start, Limits.End, 
                oldLimitsZoomStartClipped, oldLimitsZoomEndClipped);
            _zoomPan.SetZoomAndPanFactors(newZoomFactor, newPanFactor);

            // Finally remember the source axis current for future ZoomPan update
            _lastUpdatedZoomPanStart = Limits.Start;
            _lastUpdatedZoomPanEnd = Limits.End;
        }

        private bool IsAvailable()
        {
            return _zoomAvailabilityRules.IsAvailable(_axisType);
        }
    }
}
