/*
 * Presents an axis's start, end and range as numeric properties, optionally shown in a changeable
 * target unit. Constructors taking a plain IReadOnlyAxis wrap it in a BoundedValueAxis that they
 * own and dispose. Constructors taking an IBoundedValueAxis use it as given and leave its disposal
 * to the caller. Changed is re-raised whenever the source axis or the target unit changes, and
 * Dispose detaches these handlers and disposes the properties.
 */
using System;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Diagnostic;

namespace Minoza.Model.Generic
{
    internal sealed class NumericPropertyAxis : INumericPropertyAxis, IDisposable
    {
        #region fields

        private readonly IBoundedValueAxis _sourceAxis;
        /// <summary>
        /// Set only when this instance created the bounded axis; null means the source axis belongs
        /// to the caller.
        /// </summary>
        private readonly BoundedValueAxis _disposableSourceAxis;
        private readonly IObservableValue<UnitType> _changeableTargetUnit;
        private readonly NumericProperty< double> _start;
        private readonly NumericProperty<double> _end;
        private readonly NumericProperty<double> _range;

        #endregion

        #region properties

        public event Action<object> Changed;

        public INumericProperty<double> Start => _start;

        public INumericProperty<double> End => _end;

        public INumericProperty<double> Range => _range;

        #endregion

        #region constructors

        /// <summary>
        /// Wraps the axis with only a widening offset, and no target unit is applied to the
        /// properties.
        /// </summary>
        public NumericPropertyAxis(
            IReadOnlyAxis sourceAxis,
            IObservableValue<double> offset = null)
        {
            _disposableSourceAxis = new BoundedValueAxis(sourceAxis, offset);
            _sourceAxis = _disposableSourceAxis;
            InitializeProperties(out _start, out _end, out _range);
            Subscribe();
        }
        
        /// <summary>
        /// Also passes a translation offset to the wrapped axis, and applies changeableTargetUnit
        /// to the properties when it is not null.
        /// </summary>
        public NumericPropertyAxis(
            IReadOnlyAxis sourceAxis,
            IObservableValue<UnitType> changeableTargetUnit,
            IObservableValue<double> offset = null, 
            IObservableValue<double> translationOffset = null)
        {
            _disposableSourceAxis = new BoundedValueAxis(sourceAxis, offset, translationOffset);
            _sourceAxis = _disposableSourceAxis;
            _changeableTargetUnit = changeableTargetUnit;
            InitializeProperties(out _start, out _end, out _range);
            Subscribe();
        }

        /// <summary>
        /// The caller keeps ownership of sourceAxis: Dispose here does not dispose it.
        /// </summary>
        public NumericPropertyAxis(IBoundedValueAxis sourceAxis)
        {
            _sourceAxis = sourceAxis;

            InitializeProperties(out _start, out _end, out _range);
            Subscribe();
        }

        public NumericPropertyAxis(IBoundedValueAxis sourceAxis, IObservableValue<UnitType> changeableTargetUnit)
        {
            _sourceAxis = sourceAxis;
            _changeableTargetUnit = changeableTargetUnit;
            InitializeProperties(out _start, out _end, out _range);
            Subscribe();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Handlers are removed first so no event reaches a disposed property. The null-conditional
        /// call disposes the bounded axis only when this instance created it.
        /// </summary>
        public void Dispose()
        {
            UnSubscribe();
            _disposableSourceAxis?.Dispose();
            _start.Dispose();
            _end.Dispose();
            _range.Dispose();
        }

        #endregion

        #region Create Methods

        /// <summary>
        /// Must run after _sourceAxis is assigned, since each property is sourced from one of its
        /// bounded values.
        /// </summary>
        private void InitializeProperties(out NumericProperty<double> start, out NumericProperty<double> end, out NumericProperty<double> range)
        {
            NumericPropertyBuilder<double> builder = GetBuilder();
            start = CreateStart(builder);
            end = CreateEnd(builder);
            range = CreateRange(builder);
        }

        private NumericProperty<double> CreateStart(NumericPropertyBuilder<double> builder)
        {
            return Create(builder, _sourceAxis.Start, "Start");
        }

        private NumericProperty<double> CreateEnd(NumericPropertyBuilder<double> builder)
        {
            return Create(builder, _sourceAxis.End, "End");
        }

        private NumericProperty<double> CreateRange(NumericPropertyBuilder<double> builder)
        {
            return Create(builder, _sourceAxis.Range, "Range");
        }

        /// <summary>
        /// Reset clears the settings of the previous property because one pooled builder builds all
        /// three, and the target unit is set only when present.
        /// </summary>
        private NumericProperty<double> Create(NumericPropertyBuilder<double> builder, IBoundedValue<double> source, string debugName)
        {
            builder.Reset()
                   .SetSourceValue(source);
            if (_changeableTargetUnit != null)
            {
                builder.SetUnit(_changeableTargetUnit);
            }
            return builder.BuildResult(debugName);
        }

        #endregion

        #region event handling

        /// <summary>
        /// The target unit is subscribed only to re-raise Changed; with a null unit, only the
        /// source axis handler is attached.
        /// </summary>
        private void Subscribe()
        {
            _sourceAxis.Changed += OnSourceAxisOnChanged;
            if (_changeableTargetUnit == null)
            {
                return;
            }
            _changeableTargetUnit.ValueChanged += OnChangeableTargetUnitOnValueChanged;
        }

        private void UnSubscribe()
        {
            _sourceAxis.Changed -= OnSourceAxisOnChanged;
            if (_changeableTargetUnit == null)
            {
                return;
            }
            _changeableTargetUnit.ValueChanged -= OnChangeableTargetUnitOnValueChanged;
        }

        #endregion

        private void OnChangeableTargetUnitOnValueChanged(object sender, EventArgs e)
        {
            RaiseChangedEvent();
        }

        private void OnSourceAxisOnChanged(object obj)
        {
            RaiseChangedEvent();
        }

        private void RaiseChangedEvent()
        {
            Changed?.Invoke(this);
        }

        #region static methods

        private static NumericPropertyBuilder<double> GetBuilder()
        {
            return PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);
        }

        #endregion
    }
}
