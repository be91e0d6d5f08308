/*
 * Exposes a source axis's start, end and range as read-only bounded values, widened by an optional
 * offset and shifted by an optional translation offset. Each value is built with a getter delegate
 * over the source axis and the cached offsets. A change to the source or to either offset updates
 * the cache, raises Changed and then notifies the three values. Dispose detaches from the source
 * and offset events and disposes the values.
 */
using System;
using BaseUtil.Net.Data;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Utilities;
using Minoza.Model.Diagnostic;

namespace Minoza.Model.Generic
{
    internal sealed class BoundedValueAxis : IBoundedValueAxis
    {
        #region fields

        private readonly IReadOnlyAxis _sourceAxis;
        private readonly BoundedValue<double> _start;
        private readonly BoundedValue<double> _end;
        private readonly BoundedValue<double> _range;
        /// <summary>
        /// Either observable may be null, in which case its contribution stays 0 and no handler is
        /// attached to it.
        /// </summary>
        private readonly IObservableValue<double> _offsetBoundedValue;
        private readonly IObservableValue<double> _translationOffsetBoundedValue;

        /// <summary>
        /// Holds half of the offset value, because the widening is split between both ends of the
        /// axis.
        /// </summary>
        private double _offset;
        private double _translationOffset;

        #endregion

        #region properties

        public event Action<object> Changed;

        public IBoundedValue<double> Start => _start;

        public IBoundedValue<double> End => _end;

        public IBoundedValue<double> Range => _range;

        #endregion

        #region constructors

        public BoundedValueAxis(IReadOnlyAxis sourceAxis,
            IObservableValue<double> offset = null,
            IObservableValue<double> translationOffset = null)
        {
            _sourceAxis = sourceAxis;

            // One pooled builder makes all three values, which is why Create resets it before each
            // build.
            BoundedValueBuilder<double> builder = GetBuilder();
            _start = CreateStart(builder);
            _end = CreateEnd(builder);
            _range = CreateRange(builder);

            _offsetBoundedValue = offset;
            _translationOffsetBoundedValue = translationOffset;

            // Halving here and in OnOffsetBoundedValueValueChanged keeps _offset at half the
            // observable's value; a missing offset or translation gives 0.
            _offset = _offsetBoundedValue?.Value / 2 ?? 0;
            _translationOffset = _translationOffsetBoundedValue?.Value ?? 0;

            Subscribe();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Detaches the handlers before disposing the values, so a later source or offset change
        /// cannot notify a disposed value.
        /// </summary>
        public void Dispose()
        {
            Unsubscribe();
            _start.Dispose();
            _end.Dispose();
            _range.Dispose();
        }

        #endregion

        #region Create Methods

        private BoundedValue<double> CreateStart(BoundedValueBuilder<double> builder)
        {
            return Create(builder, GetStart, "Start");
        }

        private BoundedValue<double> CreateEnd(BoundedValueBuilder<double> builder)
        {
            return Create(builder, GetEnd, "End");
        }

        private BoundedValue<double> CreateRange(BoundedValueBuilder<double> builder)
        {
            return Create(builder, GetRange, "Range");
        }

        /// <summary>
        /// Each value is read-only, has no resolution limit and is bounded by double.MinValue and
        /// double.MaxValue, so any finite result from the getter fits its bounds.
        /// </summary>
        private BoundedValue<double> Create(BoundedValueBuilder<double> builder, Func<double> getter, string debugName)
        {
            return builder.Reset()
                          .SetValue(getter)
                          .SetUnitType(_sourceAxis.Unit)
                          .SetUnlimitedResolution()
                          .SetDelegatedBoundary(GetUnlimitedMinimum, GetUnlimitedMaximum)
                          .SetReadOnly()
                          .BuildResult(debugName);
        }

        #endregion

        #region functional methods

        /// <summary>
        /// Worked example for the three getters: a source from 10 to 50 (range 40), offset 4 and
        /// translation 1 give _offset 2, start 10 - 2 + 1 = 9, end 50 + 2 + 1 = 53 and range 40 + 2
        /// * 2 = 44. The translation shifts both ends, so the range ignores it.
        /// </summary>
        private double GetStart()
        {
            return _sourceAxis.Start - _offset + _translationOffset;
        }

        private double GetEnd()
        {
            return _sourceAxis.End + _offset + _translationOffset;
        }

        private double GetRange()
        {
            return _sourceAxis.Range + _offset * 2;
        }

        #endregion

        #region event handling

        private void Subscribe()
        {
            _sourceAxis.Changed += OnSourceAxisOnChanged;
            if (_offsetBoundedValue != null)
            {
                _offsetBoundedValue.ValueChanged += OnOffsetBoundedValueValueChanged;
            }
            if (_translationOffsetBoundedValue != null)
            {
                _translationOffsetBoundedValue.ValueChanged += OnTranslationOffsetBoundedValueChanged;
            }
        }

        private void Unsubscribe()
        {
            if (_offsetBoundedValue != null)
            {
                _offsetBoundedValue.ValueChanged -= OnOffsetBoundedValueValueChanged;
            }
            if (_translationOffsetBoundedValue != null)
            {
                _translationOffsetBoundedValue.ValueChanged -= OnTranslationOffsetBoundedValueChanged;
            }
            _sourceAxis.Changed -= OnSourceAxisOnChanged;
        }

        private void OnSourceAxisOnChanged(object obj)
        {
            RaiseEvents();
        }

        private void OnOffsetBoundedValueValueChanged(object sender, EventArgs e)
        {
            _offset = _offsetBoundedValue.Value / 2;
            RaiseEvents();
        }
        
        private void OnTranslationOffsetBoundedValueChanged(object sender, EventArgs e)
        {
            _translationOffset = _translationOffsetBoundedValue.Value;
            RaiseEvents();
        }

        /// <summary>
        /// Changed is raised before the three values are notified, so subscribers to Changed run
        /// first.
        /// </summary>
        private void RaiseEvents()
        {
            Changed?.Invoke(this);
            _start.NotifyValuePropertyChanged();
            _end.NotifyValuePropertyChanged();
            _range.NotifyValuePropertyChanged();
        }

        #endregion

        #region static methods

        private static BoundedValueBuilder<double> GetBuilder()
        {
            return ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);
        }

        private static double GetUnlimitedMinimum()
        {
            return double.MinValue;
        }

        private static double GetUnlimitedMaximum()
        {
            return double.MaxValue;
        }

        #endregion
    }
}
