/*
 * Keeps zoom and pan factors for one axis while the zoom itself is applied through another axis of
 * the same type. Factors set here are relative to the reference axis. SetZoomPan turns them into
 * the equivalent factors for the scaling axis and hands those to the base class, which takes its
 * axis limits from the scaling axis. In the other direction, a change to the reference zoom pan or
 * to either axis's start or end recomputes the factors from the reference zoom pan and republishes
 * them through bounded values. Those bounded values read two fields, so every change to the fields
 * needs an explicit notification.
 */
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Axes
{
    internal sealed class ScalableAxisZoom : AxisZoomBase
    {
        public override INumericProperty<double> ZoomFactor { get; }
        public override INumericProperty<double> ZoomedInPercent { get; }
        public override INumericProperty<double> PanFactor { get; }
        public override INumericProperty<double> PanPercent { get; }

        private readonly IAxis _referenceAxis;
        private readonly IAxis _scalingAxis;
        private readonly BoundedValue<double> _zoomFactorBoundedValue;
        private readonly BoundedValue<double> _panFactorBoundedValue;

        /// <summary>
        /// These are starting values only; the constructor overwrites both with the reference zoom
        /// pan's current factors.
        /// </summary>
        private double _zoomFactor = 1;
        private double _panFactor = 0.5;

        private readonly DisposableComposite _disposables = new DisposableComposite();

        public ScalableAxisZoom(IAxis referenceAxis, IAxis scalingAxis, IReadOnlyZoomPan referenceZoomPan, ZoomPanIdentifier zoomPanIdentifier, IZoomCommand zoomCommand)
            : base(referenceAxis, referenceZoomPan, zoomPanIdentifier, zoomCommand)
        {
            if (scalingAxis == null) {
                throw new System.ArgumentNullException("scalingAxis");
            }

            // Limits are converted between the two axes, so both must have the same type;
            // otherwise an ArgumentException names both types.
            if (referenceAxis.Type != scalingAxis.Type) {
                throw new System.ArgumentException(string.Format("Both the reference and the scaling axes are expected to be of the same type. [ReferenceAxis={0}, ScalingAxis={1}]", referenceAxis.Type, scalingAxis.Type));
            }

            _referenceAxis = referenceAxis;
            _scalingAxis = scalingAxis;

            // The field is set before the bounded value is built, because the bounded value's
            // getter reads this field.
            _zoomFactor = referenceZoomPan.ZoomFactor.Value;
            _zoomFactorBoundedValue = CreateZoomFactorBoundedValue();
            ZoomFactor = CreateZoomFactorProperty(_zoomFactorBoundedValue);
            ZoomedInPercent = CreateZoomedInPercentProperty(_zoomFactorBoundedValue);

            _panFactor = referenceZoomPan.PanFactor.Value;
            _panFactorBoundedValue = CreatePanFactorBoundedValue();
            PanFactor = CreatePanFactorProperty(_panFactorBoundedValue);
            PanPercent = CreatePanPercentProperty(_panFactorBoundedValue);

            // Subscriptions come last, after all properties exist, because each trigger ends in
            // UpdateZoomAndPanFactors, which notifies the bounded values.
            SubscribeToReferenceAxisEvents();
            SubscribeToScalingAxisEvents();
            SubscribeToReferenceZoomPanEvents();
        }

        public override void SetZoomPan(double zoomFactor, double panFactor)
        {
            EnsureIsZoomable();
            ZoomPanUtils.EnsureZoomAndPanFactorAreValid(zoomFactor, panFactor);
            // A zoom factor of exactly 1 goes to Reset, and the scaling step is skipped.
            if (zoomFactor == 1.0d)
            {
                Reset();
                return;
            }

            // Both fields are updated before either notification fires, so a handler of the zoom
            // notification already reads the new pan factor.
            bool isZoomFactorUpdated = !_zoomFactor.AreApproximatelyEqual(zoomFactor);
            _zoomFactor = zoomFactor;

            bool isPanFactorUpdated = !_panFactor.AreApproximatelyEqual(panFactor);
            _panFactor = panFactor;

            if (isZoomFactorUpdated)
            {
                _zoomFactorBoundedValue.NotifyValuePropertyChanged();
            }

            if (isPanFactorUpdated)
            {
                _panFactorBoundedValue.NotifyValuePropertyChanged();
            }

            double scaledAxisZoomedStart;
            double scaledAxisZoomedEnd;
            // The requested factors are applied to the reference axis limits to give the zoomed
            // window. That window is then expressed as zoom and pan factors of the scaling axis,
            // which the base class applies.
            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(_referenceAxis.Start.Value, _referenceAxis.End.Value, zoomFactor, panFactor, out scaledAxisZoomedStart, out scaledAxisZoomedEnd);

            double scaledZoomFactor = ZoomPanUtils.CalculateZoomFactor(_scalingAxis.Start.Value, _scalingAxis.End.Value, scaledAxisZoomedStart, scaledAxisZoomedEnd);
            double scaledPanFactor = ZoomPanUtils.CalculatePanFactor(_scalingAxis.Start.Value, _scalingAxis.End.Value, scaledAxisZoomedStart, scaledAxisZoomedEnd);

            base.SetZoomPan(scaledZoomFactor, scaledPanFactor);
        }

        protected override double GetZoomFactor()
        {
            return _zoomFactor;
        }

        protected override double GetPanFactor()
        {
            return _panFactor;
        }

        /// <summary>
        /// The base class works on the scaling axis limits, which is why SetZoomPan converts the
        /// factors before calling it.
        /// </summary>
        protected override void GetAxisLimits(out double axisStart, out double axisEnd)
        {
            axisStart = _scalingAxis.Start.Value;
            axisEnd = _scalingAxis.End.Value;
        }

        protected override void Dispose(bool disposing)
        {
            // IsDisposed guards against disposing twice. The triggers are disposed first, so no
            // update reaches the bounded values while they are being disposed.
            if (disposing && !IsDisposed)
            {
                _disposables.Dispose();
                _zoomFactorBoundedValue.Dispose();
                _panFactorBoundedValue.Dispose();
            }

            base.Dispose(disposing);
        }

        private void SubscribeToReferenceZoomPanEvents()
        {
            PropertyChangeActionTrigger zoomFactorTrigger = new PropertyChangeActionTrigger(ReferenceZoomPan.ZoomFactor,
                nameof(ReferenceZoomPan.ZoomFactor.Value),
                panFactor => UpdateZoomAndPanFactors());
            _disposables.Add(zoomFactorTrigger);

            PropertyChangeActionTrigger panFactorTrigger = new PropertyChangeActionTrigger(ReferenceZoomPan.PanFactor,
                nameof(ReferenceZoomPan.PanFactor.Value),
                zoomFactor => UpdateZoomAndPanFactors());
            _disposables.Add(panFactorTrigger);
        }

        private void SubscribeToReferenceAxisEvents()
        {
            PropertyChangeActionTrigger startTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_referenceAxis.Start, (double start) => UpdateZoomAndPanFactors());
            _disposables.Add(startTrigger);

            PropertyChangeActionTrigger endTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_referenceAxis.End, (double end) => UpdateZoomAndPanFactors());
            _disposables.Add(endTrigger);
        }

        private void SubscribeToScalingAxisEvents()
        {
            PropertyChangeActionTrigger startTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_scalingAxis.Start, (double start) => UpdateZoomAndPanFactors());
            _disposables.Add(startTrigger);

            PropertyChangeActionTrigger endTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_scalingAxis.End, (double end) => UpdateZoomAndPanFactors());
            _disposables.Add(endTrigger);
        }

        /// <summary>
        /// The reverse of SetZoomPan: the reference zoom pan's factors give a window on the scaling
        /// axis, and that window is expressed relative to the reference axis. Only values that
        /// differ beyond approximate equality are notified.
        /// </summary>
        private void UpdateZoomAndPanFactors()
        {
            // Zoom Factor
            double scaledZoomFactor = GetScaledZoomFactor();
            bool isZoomFactorUpdated = !_zoomFactor.AreApproximatelyEqual(scaledZoomFactor);
            _zoomFactor = scaledZoomFactor;
            
            // Pan Factor
            double scaledPanFactor = GetScaledPanFactor();
            bool isPanFactorUpdated = !_panFactor.AreApproximatelyEqual(scaledPanFactor);
            _panFactor = scaledPanFactor;

            if (isZoomFactorUpdated)
            {
                _zoomFactorBoundedValue.NotifyValuePropertyChanged();
            }

            if (isPanFactorUpdated)
            {
                _panFactorBoundedValue.NotifyValuePropertyChanged();
            }
        }

        private double GetScaledZoomFactor()
        {
            double scalingAxisZoomedStart;
            double scalingAxisZoomedEnd;
            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(_scalingAxis.Start.Value, _scalingAxis.End.Value, ReferenceZoomPan.ZoomFactor.Value, ReferenceZoomPan.PanFactor.Value,
                out scalingAxisZoomedStart, out scalingAxisZoomedEnd);

            // Clipped to 1 through 10000, the same range the zoom bounded value declares, so a
            // computed 0.8 is reported as 1.
            return ZoomPanUtils.CalculateZoomFactor(_referenceAxis.Start.Value, _referenceAxis.End.Value, scalingAxisZoomedStart, scalingAxisZoomedEnd)
                .Clip(1d, 10000d);
        }

        private double GetScaledPanFactor()
        {
            double scalingAxisZoomedStart;
            double scalingAxisZoomedEnd;
            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(_scalingAxis.Start.Value, _scalingAxis.End.Value, ReferenceZoomPan.ZoomFactor.Value, ReferenceZoomPan.PanFactor.Value,
                out scalingAxisZoomedStart, out scalingAxisZoomedEnd);

            // Clipped to 0 through 1, like the pan bounded value, so a computed 1.2 becomes 1.
            return ZoomPanUtils.CalculatePanFactor(_referenceAxis.Start.Value, _referenceAxis.End.Value, scalingAxisZoomedStart, scalingAxisZoomedEnd)
                .Clip(0d, 1d);
        }

        private BoundedValue<double> CreateZoomFactorBoundedValue()
        {
            // The getter reads _zoomFactor live, so the bounded value keeps no copy and relies on
            // NotifyValuePropertyChanged to announce changes; the pan factor value below works the
            // same way.
            return ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>()
                .SetValue((() => _zoomFactor), true)
                .SetFullBoundary(1d, 10000d).BuildResult("ZoomFactor");
        }

        private BoundedValue<double> CreatePanFactorBoundedValue()
        {
            return ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>()
                .SetValue((() => _panFactor), true)
                .SetFullBoundary(0d, 1d).BuildResult("PanFactor");
        }
    }
}
