/*
 * Keeps a Delta property equal to the absolute distance between a measure cursor and a reference
 * cursor, and can move the measure cursor to match the delta. The constructor reads both
 * accessors' bounded values and seeds the delta from their difference. It then builds a bounded
 * delta value, limited to between zero and the measure's maximum, wraps that value in a numeric
 * property, and subscribes to changes on Measure, Reference and Delta. A measure change recomputes
 * the delta. A reference change either recomputes the delta or, in Measure moving mode, shifts the
 * measure cursor to reference plus delta. A delta edit moves the measure cursor only in Measure
 * mode. The delta property and all three subscriptions share one composite, which Dispose
 * releases.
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

namespace Minoza.Model.Position
{
  internal class AbsoluteDeltaCursorPositionPair : IPositionPairWithDelta
  {
    #region Data members

    /// <summary>
    /// Bounded value that Delta wraps; its number is stored in _delta through the GetDelta and
    /// SetDelta delegates.
    /// </summary>
    private readonly BoundedValue<double> _deltaBoundedValue;
    private readonly IBoundedValue<double> _measureBoundedValue;
    private readonly IBoundedValue<double> _referenceBoundedValue;
    private readonly IChoiceProperty<CursorMovingMode> _movingMode;
    /// <summary>
    /// Backing number for the delta bounded value; assigned directly once in the constructor,
    /// afterwards only through SetDelta.
    /// </summary>
    private double _delta;

    private readonly DisposableComposite _disposables = new DisposableComposite();
    /// <summary>
    /// Chooses which of the three property-building branches in CreateDeltaProperty applies;
    /// defaults to true.
    /// </summary>
    private readonly bool _isCursorUse;

    #endregion

    #region Public properties

    public INumericProperty<double> Reference
    {
      get;
    }

    public INumericProperty<double> Measure
    {
      get;
    }

    public INumericProperty<double> Delta
    {
      get;
    }

    #endregion

    #region Construction

    public AbsoluteDeltaCursorPositionPair(IPositionAccessor measureAccessor,
                                           IPositionAccessor referenceAccessor,
                                           IChoiceProperty<CursorMovingMode> movingMode,
                                           IEnumerable<double> increments,
                                           double defaultIncrement,
                                           int decimalDigits,
                                           string debugName,
                                           bool isCursorUse = true)
    {
      measureAccessor.ThrowIfNull(nameof(measureAccessor));
      referenceAccessor.ThrowIfNull(nameof(referenceAccessor));

      _movingMode = movingMode;

      Measure = measureAccessor.Position;
      Reference = referenceAccessor.Position;

      _measureBoundedValue = measureAccessor.PositionValue;
      _referenceBoundedValue = referenceAccessor.PositionValue;
      _isCursorUse = isCursorUse;

      // Seeded before the bounded value exists and before Subscribe, so no handler runs for this
      // value; e.g. measure 12.5 and reference 20 give -7.5, stored as 7.5.
      double delta = _measureBoundedValue.Value - _referenceBoundedValue.Value;
      _delta = Math.Abs(delta);

      // The delta takes the measure's unit; the subtraction above uses both raw values as they
      // are, without converting between units.
      UnitType unitType = _measureBoundedValue.Unit;
      _deltaBoundedValue = CreateDeltaValue(unitType, debugName);

      // CreateDeltaProperty reads _isCursorUse and _measureBoundedValue, so both must already be
      // assigned here.
      Delta = CreateDeltaProperty(_deltaBoundedValue, increments, defaultIncrement, decimalDigits, debugName);

      // Must come last, because it subscribes to Measure, Reference and Delta, which all have to
      // be set first.
      Subscribe();
    }

    #endregion

    #region Public Methods

    public void Dispose()
    {
      _disposables.Dispose();
    }

    #endregion

    #region Private methods

    /// <summary>
    /// The boundaries are delegates, so they are evaluated when needed and the upper limit follows
    /// the measure's current maximum.
    /// </summary>
    private BoundedValue<double> CreateDeltaValue(UnitType unit, string debugName)
    {
      return ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>()
        .SetUnitType(unit)
        .SetDelegatedBoundary(GetMinimum, GetMaximum)
        .SetValue(GetDelta, SetDelta)
        .BuildResult(debugName + "_Value");
    }

    private static double GetMinimum()
    {
      var minDelta = 0d;
      return minDelta;
    }

    /// <summary>
    /// Upper limit is the Measure property's Maximum at the time of the call; the lower limit stays
    /// at zero to match the absolute delta.
    /// </summary>
    private double GetMaximum()
    {
      var maxDelta = Measure.Maximum;
      return maxDelta;
    }

    private double GetDelta()
    {
      return _delta;
    }

    /// <summary>
    /// Stores the value unchanged; the sign is removed where the delta is computed, in the
    /// constructor and in UpdateDelta.
    /// </summary>
    private void SetDelta(double value)
    {
      _delta = value;
    }

    private NumericProperty<double> CreateDeltaProperty(IBoundedValue<double> value,
      IEnumerable<double> increments,
      double defaultIncrement,
      int decimalDigits,
      string debugName)
    {
      NumericProperty<double> deltaProperty;
      // Cursor use with a distance unit makes the property follow the global distance unit choice,
      // with the same increment settings for millimetres and inches. Without cursor use it is
      // fixed to millimetres and gets no increment list. Any non-distance unit keeps the measure's
      // own unit with the predefined increments and digits.
      if (_isCursorUse && CanConvertBoundedValueUnitType())
      {
        deltaProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                                                   .SetSourceValue(value)
                                                   .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                                                   .AddUnitParameters(UnitType.Millimeter,
                                                                      increments,
                                                                      defaultIncrement,
                                                                      decimalDigits)
                                                   .AddUnitParameters(UnitType.Inch,
                                                                      increments,
                                                                      defaultIncrement,
                                                                      decimalDigits)
                                                   .BuildResult(debugName + "_Property");
      }
      else if (!_isCursorUse && CanConvertBoundedValueUnitType())
      {
        deltaProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
             .SetSourceValue(value)
             .SetUnit(UnitType.Millimeter)
             .BuildResult(debugName + "_Property");
      }
      else
      {
        deltaProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                                                    .SetSourceValue(value)
                                                    .SetUnit(value.Unit)
                                                    .SetIncrementPreDefined(increments)
                                                    .SetDecimalDigits(decimalDigits)
                                                    .BuildResult(debugName + "_Property");
      }

      deltaProperty.UpdateDebugInformation(GetType().FullName, nameof(CreateDeltaProperty));

      // Selects the default increment after building, whichever branch ran.
      deltaProperty.IncrementsChoice.Value = defaultIncrement;

      // The property is owned here and released together with the subscriptions in Dispose.
      _disposables.Add(deltaProperty);

      return deltaProperty;
    }

    /// <summary>
    /// Convertibility depends only on whether the measure's unit falls in the Distance category.
    /// </summary>
    private bool CanConvertBoundedValueUnitType()
    {
      bool canConvert = _measureBoundedValue.Unit.GetUnitTypeCategory()
                                                 .Equals(UnitCategory.Distance);

      return canConvert;
    }

    private void Subscribe()
    {
      PropertyChangeActionTrigger measureSubscriber =
        PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Measure, OnMeausreChanged);

      _disposables.Add(measureSubscriber);


      PropertyChangeActionTrigger refSubscriber =
        PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Reference, OnReferenceChanged);

      _disposables.Add(refSubscriber);

      PropertyChangeActionTrigger deltaSubscriber =
       PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Delta, OnDeltaChanged);

      _disposables.Add(deltaSubscriber);
    }

    private void OnMeausreChanged(double newMeasurePosition)
    {
      UpdateDelta();
    }

    /// <summary>
    /// In Reference mode the measure stays put and the delta is recomputed. In Measure mode the
    /// delta is held and the measure follows; e.g. the reference moves from 10 to 15 with delta 4,
    /// and the measure becomes 19. Any other mode throws.
    /// </summary>
    private void OnReferenceChanged(double newReferencePosition)
    {
      switch (_movingMode.Value)
      {
        case CursorMovingMode.Reference:
          UpdateDelta();
          break;
        case CursorMovingMode.Measure:
          MoveMeasureCursor();
          break;
        default:
          throw new InvalidOperationException("Unknown moving mode");
      }
    }

    /// <summary>
    /// In Reference mode, editing the delta moves no cursor.
    /// </summary>
    private void OnDeltaChanged(double newDelta)
    {
      if (_movingMode.Value != CursorMovingMode.Measure)
      {
        return;
      }

      MoveMeasureCursor();
    }

    /// <summary>
    /// Writes through the bounded value rather than assigning _delta directly, so the change goes
    /// through the Delta value chain.
    /// </summary>
    private void UpdateDelta()
    {
      double delta = _measureBoundedValue.Value - _referenceBoundedValue.Value;
      _deltaBoundedValue.Value = Math.Abs(delta);
    }

    /// <summary>
    /// The measure is always placed at reference plus the non-negative delta; e.g. reference 10 and
    /// delta 4 give 14, even if the measure was previously below the reference.
    /// </summary>
    private void MoveMeasureCursor()
    {
      var newMeasurePosition = _referenceBoundedValue.Value + _deltaBoundedValue.Value;

      // ReSharper disable CompareOfFloatsByEqualityOperator
      if (_measureBoundedValue.Value.Equals(newMeasurePosition))
      {
        // Skipping an unchanged position avoids writing the measure again, which would trigger
        // OnMeausreChanged and another delta recomputation.
        return;
      }
      // ReSharper restore CompareOfFloatsByEqualityOperator

      _measureBoundedValue.Value = newMeasurePosition;
    }

    #endregion
  }
}
