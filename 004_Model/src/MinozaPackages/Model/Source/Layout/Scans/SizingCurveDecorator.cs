/*
 * Stands in for a sizing curve that can be swapped at runtime, forwarding each ISizingCurve member
 * to the current curve and re-raising its Changed event as its own. Consumers can therefore
 * subscribe once and keep their subscription across curve changes. Before a curve is set, the
 * members return defaults: false, null lists, null compliance, SizingType.None, and -1 for the
 * index and reference ratios.
 */
using System;
using System.Collections.Generic;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.Layout.Scans
{
    public class SizingCurveDecorator : ISizingCurve
    {
        private ISizingCurve _decoratedSizingCurve;

        public bool IsVisible
        {
            get { return _decoratedSizingCurve != null && _decoratedSizingCurve.IsVisible; }
        }

        /// <summary>
        /// Copied once when the curve is set, not forwarded, so later changes on the decorated
        /// curve are not seen here.
        /// </summary>
        public bool NeedToExtendCurve { get; private set; }

        public IReadOnlyList<double> RatioOfXAxisValues
        {
            get { return _decoratedSizingCurve?.RatioOfXAxisValues; }
        }

        public IReadOnlyList<double> RatioOfYAxisValues
        {
            get { return _decoratedSizingCurve?.RatioOfYAxisValues; }
        }
        
        public int SelectedPointIndex
        {
            get { return _decoratedSizingCurve?.SelectedPointIndex ?? -1; }
        }

        public ICompliance Compliance
        {
            get { return _decoratedSizingCurve?.Compliance; }
        }

        public bool DisplayPoints
        {
            get { return _decoratedSizingCurve != null && _decoratedSizingCurve.DisplayPoints; }
        }

        public SizingType SizingType
        {
            get { return _decoratedSizingCurve?.SizingType ?? SizingType.None; }
        }

        public bool ShowReferenceAmplitudeLine
        {
            get { return _decoratedSizingCurve != null && _decoratedSizingCurve.ShowReferenceAmplitudeLine; }
        }

        public event EventHandler Changed;

        public void Dispose()
        {
            UnregisterFromEvent();
        }

        /// <summary>
        /// The argument must not be null, since it is read straight away; the old curve is only
        /// detached, not disposed.
        /// </summary>
        public void SetSizingCurve(ISizingCurve sizingCurve)
        {
            UnregisterFromEvent();

            _decoratedSizingCurve = sizingCurve;
            NeedToExtendCurve = sizingCurve.NeedToExtendCurve;
    
            _decoratedSizingCurve.Changed += OnDecoratedSizingCurveChanged;
            // Consumers are notified so they redraw with the new curve.
            RaiseChanged();
        }

        private void UnregisterFromEvent()
        {
            if (_decoratedSizingCurve != null)
            {
                _decoratedSizingCurve.Changed -= OnDecoratedSizingCurveChanged;
            }
        }

        private void OnDecoratedSizingCurveChanged(object sender, EventArgs e)
        {
            RaiseChanged();
        }

        private void RaiseChanged()
        {
            // Event args are passed as null, so handlers must not rely on e.
            Changed?.Invoke(this, null);
        }

        public IReadOnlyList<double> GetRatioOfXAxisComplianceValues(int complianceOffset)
        {
            return _decoratedSizingCurve?.GetRatioOfXAxisComplianceValues(complianceOffset);
        }

        public IReadOnlyList<double> GetRatioOfYAxisComplianceValues(int complianceOffset)
        {
            return _decoratedSizingCurve?.GetRatioOfYAxisComplianceValues(complianceOffset);
        }

        public double GetRatioOfYAxisReferenceAmplitude()
        {
            // -1 signals that no curve is set.
            return _decoratedSizingCurve?.GetRatioOfYAxisReferenceAmplitude() ?? -1;
        }

        public double GetRatioOfYAxisReferenceAmplitudeForCompliance(int complianceOffsetIndex)
        {
            return _decoratedSizingCurve?.GetRatioOfYAxisReferenceAmplitudeForCompliance(complianceOffsetIndex) ?? -1;
        }
    }
}
