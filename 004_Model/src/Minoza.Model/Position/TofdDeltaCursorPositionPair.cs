using System;
using System.Collections.Generic;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Reading.Accessor;

namespace Minoza.Model.Position
{
  internal class TofdDeltaCursorPositionPair : IPositionPairWithDelta
  {
    #region Data members

    private readonly IChoiceProperty<CursorMovingMode> _movingMode;
    /// <summary>
    /// Kept non-negative, since both the constructor and SetDelta take the absolute value.
    /// </summary>
    private double _delta;

    private readonly DisposableComposite _disposables = new DisposableComposite();
    private readonly TofdCursorPositionAccessor _measureAccessor;
    private readonly TofdCursorPositionAccessor _referenceAccessor;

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

    public TofdDeltaCursorPositionPair(TofdCursorPositionAccessor measureAccessor,
      TofdCursorPositionAccessor referenceAccessor,
      IChoiceProperty<CursorMovingMode> movingMode,
      IEnumerable<double> increments,
      double defaultIncrement,
      int decimalDigits,
      string debugName)
    {
      movingMode.ThrowIfNull(nameof(movingMode));
      measureAccessor.ThrowIfNull(nameof(measureAccessor));
      referenceAccessor.ThrowIfNull(nameof(referenceAccessor));

      _measureAccessor = measureAccessor;
      _referenceAccessor = referenceAccessor;


      _movingMode = movingMode;

      // The exposed properties are the accessors' source properties, while the delta itself is
      // computed from their reading values.
      Measure = measureAccessor.SourceProperty;
      Reference = referenceAccessor.SourceProperty;

      // E.g. measure reading 12 and reference reading 20 give -8, stored as 8.
      double delta = measureAccessor.GetReadingValue().Value - referenceAccessor.GetReadingValue().Value;
      _delta = Math.Abs(delta);

      UnitType unitType = Measure.Unit;
      // Local only; after construction the bounded value is reachable only through Delta.
      BoundedValue<double> bv = CreateDeltaValue(unitType, debugName);

      Delta = CreateDeltaProperty(bv, increments, defaultIncrement, decimalDigits, debugName);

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

    private BoundedValue<double> CreateDeltaValue(UnitType unit, string debugName)
    {
      return ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>()
        .SetUnitType(unit)
        .SetDelegatedBoundary(GetMinimum, GetMaximum)
        .SetValue(GetDelta, SetDelta)
        .BuildResult(debugName + "_Value");
    }

    /// <summary>
    /// Limits are relative to the current reference; e.g. measure range 0 to 50 with reference 20
    /// gives -20 to 30, so the lower limit can be negative while the stored delta never is.
    /// </summary>
    private double GetMinimum()
    {
      double minPosition = Measure.Minimum;
      double reference = Reference.Value;
      double minDelta = minPosition - reference;
      return minDelta;
    }

    private double GetMaximum()
    {
      double maxPosition = Measure.Maximum;
      double reference = Reference.Value;
      double maxDelta = maxPosition - reference;
      return maxDelta;
    }

    private double GetDelta()
    {
      return _delta;
    }

    /// <summary>
    /// Drops the sign: writing -7.5 stores 7.5.
    /// </summary>
    private void SetDelta(double value)
    {
      _delta = Math.Abs(value);
    }

    private NumericProperty<double> CreateDeltaProperty(IBoundedValue<double> value,
      IEnumerable<double> increments,
      double defaultIncrement,
      int decimalDigits,
      string debugName)
    {
      NumericProperty<double> deltaProperty;
      // A distance unit makes the property follow the global distance unit choice; any other unit
      // keeps the bounded value's own unit. Both branches apply the same increments and digits.
      if (CanConvertBoundedValueUnitType())
      {
        deltaProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
          .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
          .SetSourceValue(value)
          .SetIncrementPreDefined(increments)
          .SetDecimalDigits(decimalDigits)
          .BuildResult(debugName + "_Property");
      }
      else
      {
        deltaProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
          .SetUnit(value.Unit)
          .SetSourceValue(value)
          .SetIncrementPreDefined(increments)
          .SetDecimalDigits(decimalDigits)
          .BuildResult(debugName + "_Property");
      }

      deltaProperty.UpdateDebugInformation(GetType().FullName, nameof(CreateDeltaProperty));
      deltaProperty.IncrementsChoice.Value = defaultIncrement;

      _disposables.Add(deltaProperty);

      return deltaProperty;
    }

    /// <summary>
    /// Checks the measure accessor's BoundedValue unit, not the Measure.Unit used to build the
    /// delta value.
    /// </summary>
    private bool CanConvertBoundedValueUnitType()
    {
      bool canConvert = _measureAccessor.BoundedValue.Unit.GetUnitTypeCategory()
        .Equals(UnitCategory.Distance);

      return canConvert;
    }

    /// <summary>
    /// No trigger is attached to Delta, so editing the delta never moves a cursor.
    /// </summary>
    private void Subscribe()
    {
      PropertyChangeActionTrigger measureSubscriber =
        PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Measure, OnMeausreChanged);

      _disposables.Add(measureSubscriber);


      PropertyChangeActionTrigger refSubscriber =
        PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Reference, OnReferenceChanged);

      _disposables.Add(refSubscriber);
    }

    private void OnMeausreChanged(double newMeasurePosition)
    {
      UpdateDelta();
    }

    private void OnReferenceChanged(double newReferencePosition)
    {
      // In any other mode, including Measure, a reference move leaves the delta unchanged.
      if (_movingMode.Value != CursorMovingMode.Reference)
      {
        return;
      }

      UpdateDelta();
    }

    private void UpdateDelta()
    {
      // Passes the signed difference to Delta; the sign is removed when the value reaches
      // SetDelta, e.g. -8 is stored as 8.
      double delta = _measureAccessor.GetReadingValue().Value - _referenceAccessor.GetReadingValue().Value;
      Delta.Value = delta;
    }

    #endregion
  }
}
