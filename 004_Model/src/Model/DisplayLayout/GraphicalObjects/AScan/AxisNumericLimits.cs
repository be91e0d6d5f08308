/*
 * Holds an axis's raw start and range and exposes adjusted versions through two decorators. The
 * decorator values come only from stored adjusted fields, converted from the unit in force when
 * the adjustment was made into the current unit. ApplyAdjustmentRatio widens or narrows the range
 * around its centre or around zero, RemoveAdjustmentRatio restores the raw values, and both notify
 * the decorators. Any change to the raw start or range resets the adjustment and raises
 * LimitsChanged.
 */
using Minoza.Model.Tool;
using BaseUtil.Net.Value.Presentation;
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Layout
{
    internal sealed class AxisNumericLimits : IDisposable
    {
        public event EventHandler LimitsChanged;
        private readonly TransformingNumericPropertyDecorator<double> _startTransformer;
        private readonly TransformingNumericPropertyDecorator<double> _rangeTransformer;
        private readonly PropertyChangeActionTrigger _startTrigger;
        private readonly PropertyChangeActionTrigger _rangeTrigger;
        private double _adjustedStart;
        private double _adjustedRange;
        private UnitType _adjustmentUnit;
        private bool _muteDecoratorEventRaising;

        public INumericProperty<double> Start { get; }

        public INumericProperty<double> Range { get; }

        public INumericProperty<double> AdjustedStart => _startTransformer;

        public INumericProperty<double> AdjustedRange => _rangeTransformer;

        /// <summary>
        /// When set, the adjusted range is placed symmetrically around zero, whatever the raw start
        /// is.
        /// </summary>
        public bool AlwaysCenteredAtZero { get; set; }

        public AxisNumericLimits(INumericProperty<double> start, INumericProperty<double> range)
        {
            Start = start;
            Range = range;

            _startTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Start, OnLimitsChanged);
            _rangeTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Range, OnLimitsChanged);

            _startTransformer = new TransformingNumericPropertyDecorator<double>(Start, GetStartTransform);
            _rangeTransformer = new TransformingNumericPropertyDecorator<double>(Range, GetRangeTransform);

            // Seeds the adjusted fields with the raw values so the decorators report valid values
            // before any ratio is applied.
            RemoveAdjustmentRatio();
        }
        
        public void Dispose()
        {
            _startTrigger.Dispose();
            _rangeTrigger.Dispose();

            _startTransformer.Dispose();
            _rangeTransformer.Dispose();
        }

        /// <summary>
        /// Example with start 0, range 100 and ratio 1.5: the adjusted range is 150 and the
        /// adjusted start is −25, which keeps the centre at 50. With AlwaysCenteredAtZero the start
        /// becomes −75 instead.
        /// </summary>
        public void ApplyAdjustmentRatio(double ratio)
        {
            double range = Range.Value;
            _adjustedRange = range * ratio;

            if (AlwaysCenteredAtZero)
            {
                _adjustedStart = -(_adjustedRange / 2.0);
            }
            else
            {
                double rangeDifference = (_adjustedRange - range) / 2.0;
                _adjustedStart = Start.Value - rangeDifference;
            }
            
            _adjustmentUnit = Start.Unit;

            ForceRaiseDecoratorEvents();
        }

        public void RemoveAdjustmentRatio()
        {
            _adjustedStart = Start.Value;
            _adjustedRange = Range.Value;
            _adjustmentUnit = Start.Unit;

            ForceRaiseDecoratorEvents();
        }

        /// <summary>
        /// The incoming value is ignored, so the decorator always reports the adjusted field in the
        /// unit Start currently has.
        /// </summary>
        private double GetStartTransform(double value)
            => UnitUtils.Convert(_adjustedStart, _adjustmentUnit, Start.Unit);

        private double GetRangeTransform(double value)
            => UnitUtils.Convert(_adjustedRange, _adjustmentUnit, Range.Unit);
        
        private void OnLimitsChanged(double value)
        {
            // While this flag is set, decorator notifications are suppressed, including those from
            // any ApplyAdjustmentRatio that LimitsChanged handlers call. The fields still update,
            // but without notification during this handler.
            _muteDecoratorEventRaising = true;

            RemoveAdjustmentRatio();

            LimitsChanged?.Invoke(this, EventArgs.Empty);

            _muteDecoratorEventRaising = false;
        }

        private void ForceRaiseDecoratorEvents()
        {
            if (_muteDecoratorEventRaising)
            {
                return;
            }
            
            _startTransformer.NotifyValueChanged();
            _rangeTransformer.NotifyValueChanged();
        }
    }
}
