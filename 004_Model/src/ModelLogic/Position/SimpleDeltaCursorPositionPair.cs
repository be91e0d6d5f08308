/*
 * Links a measure cursor and a reference cursor through a delta. The delta is kept in a private
 * field and exposed first as a bounded value, then as a numeric property. Triggers on all three
 * properties keep them consistent: a measure change recomputes the delta, and a reference change
 * either recomputes the delta or moves the measure, depending on the moving mode. A delta edit
 * moves the measure only when the difference drives the source. Dispose releases every property
 * and trigger created here together.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Tool;

namespace Minoza.Model.Position {
    /// <summary>
    /// A class which contains two cursors <see cref="Reference"/> and <see cref="Measure"/> and calculates the delta among the two.
    /// When the <see cref="Measure"/> has a different unit then the other Two properties will convert it back and forth.
    /// </summary>
    internal class SimpleDeltaCursorPositionPair : IPositionPairWithDelta {
        private readonly IChoiceProperty<CursorMovingMode>          _movingMode;
        /// <summary>
        /// Collects the delta property and the three change triggers so that Dispose releases them
        /// together.
        /// </summary>
        private readonly DisposableComposite                        _disposables = new DisposableComposite();

        private readonly IBoundedValue<double>                      _referenceBoundedValue;
        private readonly IBoundedValue<double>                      _measureBoundedValue;
        private readonly BoundedValue<double>                       _deltaBoundedValue;
        /// <summary>
        /// Backing store for the delta bounded value, reached only through GetDelta and SetDelta.
        /// </summary>
        private          double                                     _delta;
        /// <summary>
        /// Chooses the builder branch in CreateDeltaProperty, so it must be assigned before that
        /// call.
        /// </summary>
        private readonly bool                                       _isCursorUse;
        public INumericProperty<double>                             Reference   { get; }
        public INumericProperty<double>                             Measure     { get; }
        public INumericProperty<double>                             Delta       { get; }

        public SimpleDeltaCursorPositionPair(IPositionAccessor measureAccessor,
                                             IPositionAccessor referenceAccessor,
                                             IChoiceProperty<CursorMovingMode> movingMode,
                                             IEnumerable<double> increments,
                                             double defaultIncrement,
                                             int decimalDigits,
                                             string debugName,
                                             bool isCursorUse=true) {
            movingMode.ThrowIfNull("movingMode");
            measureAccessor.ThrowIfNull("measureAccessor");
            referenceAccessor.ThrowIfNull("referenceAccessor");

            _movingMode         = movingMode;

            Measure             = measureAccessor.Position;
            Reference           = referenceAccessor.Position;
            _measureBoundedValue = measureAccessor.PositionValue;
            _referenceBoundedValue = referenceAccessor.PositionValue;
            _isCursorUse        = isCursorUse;
            // The initial delta is computed before the bounded value is built, because its getter
            // reads this field; for example, measure 40 and reference 15 start the delta at 25.
            _delta              = _measureBoundedValue.Value - _referenceBoundedValue.Value;

            var unit            = _measureBoundedValue.Unit;

            // The delta takes the measure's unit. CreateDeltaProperty's unit check also reads the
            // measure value, so the assignments above must come first.
            _deltaBoundedValue  = CreateDeltaValue(unit, debugName);
            Delta               = CreateDeltaProperty(_deltaBoundedValue, increments, defaultIncrement, decimalDigits,measureAccessor.Converter,debugName);

            // Subscribing last ensures Delta already exists when its trigger is created.
            Subscribe();
        }

        public void Dispose() => _disposables.Dispose();

        private NumericProperty<double> CreateDeltaProperty(IBoundedValue<double> value, IEnumerable<double> increments, double defaultIncrement,
            int decimalDigits, IUnitConverter<double> converter, string debugName) {
            NumericProperty<double> deltaProperty;

            // There are four cases. A cursor with a converter gets the user-selectable distance
            // unit, millimetre and microsecond parameters, and the converter. A cursor whose
            // measure is in a distance unit gets the same unit choice without a converter. A
            // non-cursor distance measure is fixed to millimetres with no increments or digits.
            // Anything else keeps the measure's unit with the predefined increments and digits.
            if (_isCursorUse && converter!=null) {
                deltaProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                                                   .SetSourceValue(value)
                                                   .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                                                   .AddUnitParameters(UnitType.Millimeter, increments, defaultIncrement, decimalDigits)
                                                   .AddUnitParameters(UnitType.MicroSecond, increments, defaultIncrement, decimalDigits)
                                                   .AddUnitParameters(UnitType.MicroSeconds, increments, defaultIncrement, decimalDigits)
                                                   .SetUnitConverter(converter)
                                                   .BuildResult(debugName + "_Property");
            } else if (_isCursorUse && CanConvertBoundedValueUnitType()) {
                deltaProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                                                   .SetSourceValue(value)
                                                   .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                                                   .AddUnitParameters(UnitType.Millimeter, increments, defaultIncrement, decimalDigits)
                                                   .AddUnitParameters(UnitType.MicroSecond, increments, defaultIncrement, decimalDigits)
                                                   .BuildResult(debugName + "_Property");
            }
            else if(!_isCursorUse && CanConvertBoundedValueUnitType()) {
                deltaProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                    .SetSourceValue(value)
                    .SetUnit(UnitType.Millimeter)
                    .BuildResult(debugName + "_Property");
            }
            else {
                deltaProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                                                   .SetSourceValue(value)
                                                   .SetUnit(value.Unit)
                                                   .SetIncrementPreDefined(increments)
                                                   .SetDecimalDigits(decimalDigits)
                                                   .BuildResult(debugName + "_Property");
            }

            deltaProperty.UpdateDebugInformation(GetType().FullName, "CreateDeltaProperty");
            // The default increment is selected after building in every branch, including branches
            // that never set increments on the builder.
            deltaProperty.IncrementsChoice.Value = defaultIncrement;
            _disposables.Add(deltaProperty);
            return deltaProperty;
        }

        /// <summary>
        /// True when the measure's unit belongs to the distance category, regardless of which
        /// distance unit it is.
        /// </summary>
        private bool CanConvertBoundedValueUnitType() => _measureBoundedValue.Unit.GetUnitTypeCategory() == UnitCategory.DISTANCE;

        private BoundedValue<double> CreateDeltaValue(UnitType unit, string debugName) {
            var boundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>()
                    .SetUnitType(unit)
                    .SetDelegatedBoundary(GetMinimum, GetMaximum)
                    .SetValue(GetDelta, SetDelta)
                    .BuildResult(debugName + "_Value");
            return boundedValue;
        }

        /// <summary>
        /// The bounds move with the reference, so any accepted delta keeps the measure within its
        /// own limits; with a measure range of 0 to 100 and a reference of 30, the delta may range
        /// from -30 to 70.
        /// </summary>
        private double GetMinimum()                 => _measureBoundedValue.Minimum - _referenceBoundedValue.Value;
        private double GetMaximum()                 => _measureBoundedValue.Maximum - _referenceBoundedValue.Value;
        private double GetDelta()                   => _delta;
        private void   SetDelta(double value)       => _delta = value;

        private void Subscribe() {
            var measureTrigger = PropertyChangeActionTriggerFactory
                                 .CreateValueActionTrigger(Measure, OnMeausreChanged);
            _disposables.Add(measureTrigger);

            var referenceTrigger = PropertyChangeActionTriggerFactory
                                   .CreateValueActionTrigger(Reference, OnReferenceChanged);
            _disposables.Add(referenceTrigger);

            var deltaTrigger = PropertyChangeActionTriggerFactory
                               .CreateValueActionTrigger(Delta, OnDeltaChanged);
            _disposables.Add(deltaTrigger);

        }


        /// <summary>
        /// Any measure move recomputes the delta, whatever the moving mode.
        /// </summary>
        private void OnMeausreChanged(double newMeasurePosition)        => UpdateDelta();
        private void OnReferenceChanged(double newReferencePosition) {
            // In indication mode the measure stays put and the delta follows; in source mode the
            // delta stays put and the measure follows. For example, with measure 15 and delta 5, a
            // reference move from 10 to 12 gives a delta of 3 in indication mode, and moves the
            // measure to 17 in source mode.
            switch (_movingMode.Value) {
                case CursorMovingMode.DifferenceMovesIndication:    
                    UpdateDelta();
                    break;
                case CursorMovingMode.DifferenceMovesSource:        
                    MoveMeasureCursor();
                    break;
                default:
                    // Any mode value other than the two handled above throws.
                    throw new InvalidOperationException("Unknown moving mode");
            }
        }

        private void OnDeltaChanged(double newDelta) {
            // In indication mode a delta edit changes only the delta and leaves both cursors where
            // they are.
            if (_movingMode.Value != CursorMovingMode.DifferenceMovesSource) {
                return;
            }

            MoveMeasureCursor();
        }

        private void UpdateDelta() {
            var newDelta                = _measureBoundedValue.Value - _referenceBoundedValue.Value;
            _deltaBoundedValue.Value    = newDelta;
        }

        /// <summary>
        /// Sets the measure to reference plus delta. Writing the measure can come back through the
        /// Measure trigger into UpdateDelta, so the early return skips the write when the measure
        /// already matches.
        /// </summary>
        private void MoveMeasureCursor() {
            var desiredMeasure      = _referenceBoundedValue.Value + _deltaBoundedValue.Value;

            if (_measureBoundedValue.Value.Equals(desiredMeasure)) {
                return;
            }

            _measureBoundedValue.Value = desiredMeasure;
        }
    }
}
