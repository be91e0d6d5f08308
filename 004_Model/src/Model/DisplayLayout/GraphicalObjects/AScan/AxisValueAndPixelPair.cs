/*
 * Pairs one axis's numeric limits with a pixel length and exposes their data-per-pixel ratio; for
 * example, a range of 200 over 400 pixels gives 0.5. Changes from either source are forwarded as
 * LimitsChanged only when both values are positive.
 */
using System;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Layout
{
    internal class AxisValueAndPixelPair : IDisposable
    {
        public event EventHandler LimitsChanged;

        private PropertyChangeActionTrigger _pixelTrigger;
        private AxisNumericLimits _valueAxis;
        private INumericProperty<int> _pixelAxis;

        /// <summary>
        /// Guards GetDataPerPixelRatio: a zero pixel length would divide by zero, and a
        /// non-positive range gives no usable scale.
        /// </summary>
        public bool HasValidRatio => _pixelAxis.Value > 0 && _valueAxis.Range.Value > 0;

        public AxisValueAndPixelPair(AxisNumericLimits valueAxis, INumericProperty<int> pixelAxis)
        {
            _valueAxis = valueAxis;
            _pixelAxis = pixelAxis;

            _valueAxis.LimitsChanged += OnValueLimitsChanged;
            _pixelTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_pixelAxis, OnPixelLimitsChanged);
        }
        
        public double GetDataPerPixelRatio() => _valueAxis.Range.Value / _pixelAxis.Value;

        public void ApplyAdjustmentRatio(double ratio) => _valueAxis.ApplyAdjustmentRatio(ratio);

        public void RemoveAdjustmentRatio() => _valueAxis.RemoveAdjustmentRatio();

        /// <summary>
        /// The limits object is passed in and shared, so it is not disposed here. Its adjustment is
        /// removed instead, which returns it to raw values once this pair is gone.
        /// </summary>
        public void Dispose()
        {
            _pixelTrigger?.Dispose();
            _pixelTrigger = null;

            _pixelAxis = null;

            if (_valueAxis != null)
            {
                _valueAxis.RemoveAdjustmentRatio();
                _valueAxis.LimitsChanged -= OnValueLimitsChanged;
                _valueAxis = null;
            }
        }

        private void OnValueLimitsChanged(object sender, EventArgs e)
        {
            RaiseLimitsChanged();
        }

        private void OnPixelLimitsChanged(int pixelLength)
        {
            RaiseLimitsChanged();
        }

        private void RaiseLimitsChanged()
        {
            if (!HasValidRatio)
            {
                return;
            }

            LimitsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
