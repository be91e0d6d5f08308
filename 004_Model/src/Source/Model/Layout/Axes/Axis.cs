/*
 * Maintains a numeric axis defined by a Start value and a Range, and derives End as their sum
 * expressed in the axis unit. Start and Range are decorators whose source can be swapped between
 * internally built default properties and external properties supplied by binding. End is a
 * decorator over a property that is rebuilt whenever the axis unit changes. Change triggers on the
 * Start and Range decorators keep End current: value changes rewrite End's bounded value in place,
 * while unit changes adopt the new unit and rebuild End. The value and ratio conversions read
 * Start and Range directly, with ratio 0 at Start and ratio 1 at Start plus Range.
 */
using System;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Tool.Property;

namespace Minoza.Model.Layout.Axes;

/// <summary>
/// A dynamic axis which can support a range of values from a start to an end.
/// <para>Values increments from the start to end, which then grow the axis.</para>
/// <para>Axis units can be changed.</para>
/// </summary>
/// <seealso cref="IAxis"/>
/// <seealso cref="IAxisZoom"/>
internal sealed class Axis : IInternalAxis
{
    /// <inheritdoc />
    public INumericProperty<Double> Start => _startNumericPropertyDecorator;

    /// <inheritdoc />
    public INumericProperty<Double> Range => _rangeNumericPropertyDecorator;

    /// <inheritdoc />
    public INumericProperty<Double> End => _endNumericPropertyDecorator;

    #region Fields

    /// <summary>
    /// Decorators exposed as Start, Range and End. They are never replaced, only the source each
    /// forwards to, so callers keep the same objects across binding and rebuilding.
    /// </summary>
    private readonly NumericPropertyDecorator<Double> _startNumericPropertyDecorator;
    private readonly NumericPropertyDecorator<Double> _rangeNumericPropertyDecorator;
    private readonly NumericPropertyDecorator<Double> _endNumericPropertyDecorator;

    /// <summary>
    /// Sources that the Start and Range decorators return to when UnbindAll runs, built once in the
    /// constructor with the unit given there.
    /// </summary>
    private readonly NumericProperty<Double> _defaultStartNumericProperty;
    private readonly NumericProperty<Double> _defaultRangeNumericProperty;

    /// <summary>
    /// Triggers that call the change handlers below when the Start decorator's unit or value
    /// changes; they are held so Dispose can release them.
    /// </summary>
    private readonly PropertyChangeActionTrigger _startUnitActionTrigger;
    private readonly PropertyChangeActionTrigger _startValueActionTrigger;

    /// <summary>
    /// Same for Range; a Range value change uses the same handler as Start, since both feed the End
    /// sum.
    /// </summary>
    private readonly PropertyChangeActionTrigger _rangeUnitActionTrigger;
    private readonly PropertyChangeActionTrigger _rangeValueActionTrigger;

    /// <summary>
    /// Current End source and its bounded value. _end stays null until the first rebuild, while
    /// _endBounded starts as the value built for the constructor's End property and is the one
    /// OnStartRangeValueChange writes to.
    /// </summary>
    private NumericProperty<Double> _end;
    /// <summary>
    /// First End property, built in the constructor; it stays the source of End until the first
    /// rebuild and is disposed only in Dispose.
    /// </summary>
    private readonly NumericProperty<Double> _endNumericProperty;
    private BoundedValue<Double> _endBounded;

    /// <summary>
    /// Unit in which End is computed and in which new properties are built; changed by SetUnit and
    /// by the unit handlers.
    /// </summary>
    private UnitType _defaultUnit;

    #endregion Fields

    /// <inheritdoc />
    public AxisType Type { get; }

    #region Constructor

    /// <summary>
    /// Create an axis.
    /// </summary>
    /// <param name="axisType">Type of axis we'll be creating.</param>
    /// <param name="defaultUnit">Default unit of the axis.</param>
    public Axis(AxisType axisType, UnitType defaultUnit)
    {
        Type = axisType;
        // The unit must be stored before the Initialize calls, which build their values with it.
        this._defaultUnit = defaultUnit;

        InitializeStart(out _defaultStartNumericProperty, out _startNumericPropertyDecorator);
        InitializeRange(out _defaultRangeNumericProperty, out _rangeNumericPropertyDecorator);
        // Must come after Start and Range exist, because computing the initial End reads both
        // decorators.
        InitializeEnd(out _endNumericProperty, out _endNumericPropertyDecorator, out _endBounded);

        // Triggers are created last, so the handlers, which use _endBounded and the End decorator,
        // are only attached once these exist.
        _startUnitActionTrigger = PropertyChangeActionTriggerFactory.CreateUnitActionTrigger(_startNumericPropertyDecorator, _ => OnStartUnitChange());
        _startValueActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_startNumericPropertyDecorator, _ => OnStartRangeValueChange());

        _rangeUnitActionTrigger = PropertyChangeActionTriggerFactory.CreateUnitActionTrigger(_rangeNumericPropertyDecorator, _ => OnRangeUnitChange());
        _rangeValueActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_rangeNumericPropertyDecorator, _ => OnStartRangeValueChange());
    }

    #endregion Constructor

    #region Public

    /// <inheritdoc />
    public Boolean IsValueInAxis(Double value)
    {
        // Inclusive at both ends: with Start 0 and Range 100, both 0 and 100 are in the axis, but
        // -0.5 is not.
        return (value.IsSmallerThanOrEqual(End.Value) && value.IsGreaterThanOrEqual(Start.Value));
    }

    /// <inheritdoc />
    public Double ConvertValueToRatio(Double position)
    {
        // Maps a value to its fraction along the axis: with Start 10 and Range 50, 35 gives (35 -
        // 10) / 50 = 0.5. Values outside the axis give ratios below 0 or above 1, and a Range of 0
        // gives an infinite or NaN result rather than an exception.
        return (position - Start.Value) / Range.Value;
    }

    /// <inheritdoc />
    public Double ConvertRatioToValue(Double ratio)
    {
        // Inverse of ConvertValueToRatio: with Start 10 and Range 50, ratio 0.5 gives 10 + 50 ×
        // 0.5 = 35.
        return Start.Value + (Range.Value * ratio);
    }

    /// <inheritdoc />
    public void BindStart(INumericProperty<Double> start)
    {
        // Passes the current Range decorator, which BindAll recognises by reference and does not
        // swap onto itself.
        BindAll(start, _rangeNumericPropertyDecorator);
    }

    /// <inheritdoc />
    public void BindRange(INumericProperty<Double> range)
    {
        // Passes the current Start decorator, which BindAll recognises by reference and leaves in
        // place.
        BindAll(_startNumericPropertyDecorator, range);
    }

    /// <inheritdoc />
    public void BindAll(INumericProperty<Double> start, INumericProperty<Double> range)
    {
        // The units are compared before anything changes, so a mismatch leaves the axis as it was.
        if (start.Unit != range.Unit)
        {
            throw new InvalidOperationException("Start and Range must have same unit type on an axis.");
        }

        // The axis adopts the bound unit before the swaps. If a swap raises the unit handlers,
        // they find the unit already matching and skip their own rebuild; End is rebuilt once
        // below.
        SetUnit(start.Unit);
        // Reference comparison: passing the decorator itself means keeping its current source.
        if (start != _startNumericPropertyDecorator)
        {
            _startNumericPropertyDecorator.SwapSource(start);
        }
        if (range != _rangeNumericPropertyDecorator)
        {
            _rangeNumericPropertyDecorator.SwapSource(range);
        }
        // Rebuilds End in the new unit from the newly bound values.
        UpdateEndNumericProperty();
    }

    /// <inheritdoc />
    public void UnbindAll()
    {
        // Restores the internally built sources. End is not rebuilt here directly; any update
        // comes from the change handlers attached to the decorators.
        _startNumericPropertyDecorator.SwapSource(_defaultStartNumericProperty);
        _rangeNumericPropertyDecorator.SwapSource(_defaultRangeNumericProperty);
    }

    /// <inheritdoc />
    public void SetUnit(UnitType unit)
    {
        // Only records the unit. Properties already built keep theirs until
        // UpdateEndNumericProperty rebuilds End.
        _defaultUnit = unit;
    }

    #endregion Public

    #region IDispose

    /// <inheritdoc />
    public void Dispose()
    {
        _startNumericPropertyDecorator?.Dispose();
        _rangeNumericPropertyDecorator?.Dispose();
        _endNumericPropertyDecorator?.Dispose();

        _defaultStartNumericProperty?.Dispose();
        _defaultRangeNumericProperty?.Dispose();
        _endNumericProperty?.Dispose();

        _startUnitActionTrigger?.Dispose();
        _startValueActionTrigger?.Dispose();

        _rangeUnitActionTrigger?.Dispose();
        _rangeValueActionTrigger?.Dispose();

        // Releases the End source and bounded value from the latest rebuild, or the constructor's
        // bounded value when no rebuild has happened.
        DisposeNonReadOnly();
    }

    /// <summary>
    /// Also runs before each End rebuild to release the outgoing End objects; the null checks cover
    /// _end before the first rebuild.
    /// </summary>
    private void DisposeNonReadOnly()
    {
        _endBounded?.Dispose();
        _end?.Dispose();
    }

    #endregion IDispose

    #region Logic

    private void InitializeStart(out NumericProperty<Double> defaultStartNumericProperty, out NumericPropertyDecorator<Double> startNumericProperty)
    {
        // Default Start is 0 in the construction unit, held to a resolution of 0.0001.
        BoundedValue<Double> startBoundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<Double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitializeStart))
            .SetFixedResolution(0.0001)
            .SetValue(0)
            .SetUnitType(_defaultUnit)
            .BuildResult("Start_Default_Value");

        var builder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<Double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitializeStart))
            .SetSourceValue(startBoundedValue);

        AddImperialSupportIfNeeded(builder);

        defaultStartNumericProperty = builder.BuildResult("Start_Default_Property");
        // Reads the field rather than the out parameter. This works because the constructor passes
        // that field as the out argument, so the field is already assigned.
        startNumericProperty = new NumericPropertyDecorator<Double>(_defaultStartNumericProperty);
    }

    private void InitializeRange(out NumericProperty<Double> defaultRangeNumericProperty, out NumericPropertyDecorator<Double> rangeNumericProperty)
    {
        // Default Range is 100, so a new axis spans 0 to 100, with a resolution of 0.001.
        BoundedValue<Double> rangeBoundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<Double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitializeRange))
            .SetFixedResolution(0.001)
            .SetValue(100)
            .SetUnitType(_defaultUnit)
            .BuildResult("Range_Default_Value");

        var builder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<Double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitializeRange))
            .SetSourceValue(rangeBoundedValue);

        AddImperialSupportIfNeeded(builder);

        defaultRangeNumericProperty = builder.BuildResult("Range_Default_Property");
        rangeNumericProperty = new NumericPropertyDecorator<Double>(_defaultRangeNumericProperty);
    }

    private void InitializeEnd(out NumericProperty<Double> defaultEndNumericProperty, out NumericPropertyDecorator<Double> endNumericProperty, out BoundedValue<Double> endBoundedValue)
    {
        // Builds the first End property and bounded value; unlike UpdateEndNumericProperty, it
        // leaves _end unset.
        InternalUpdateEnd(out defaultEndNumericProperty, out endBoundedValue);

        endNumericProperty = new NumericPropertyDecorator<Double>(defaultEndNumericProperty);
    }

    private void UpdateEndNumericProperty()
    {
        // Old End objects are disposed before new ones replace the fields. The decorator is
        // repointed last, so End readers move to the new source.
        DisposeNonReadOnly();
        InternalUpdateEnd(out _end, out _endBounded);
        _endNumericPropertyDecorator.SwapSource(_end);
    }

    /// <summary>
    /// Updates the End numeric property and its corresponding bounded value.
    /// </summary>
    /// <param name="endNumericProperty"></param>
    /// <param name="endBoundedValue"></param>
    private void InternalUpdateEnd(out NumericProperty<Double> endNumericProperty, out BoundedValue<Double> endBoundedValue)
    {
        // End has unlimited resolution and delegated bounds of Double.MinValue and
        // Double.MaxValue, so any finite sum of Start and Range is accepted. Its unit is the axis
        // unit at build time.
        endBoundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<Double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InternalUpdateEnd))
            .SetUnlimitedResolution()
            .SetDelegatedBoundary(() => Double.MinValue, () => Double.MaxValue)
            .SetValue(GetEndValue())
            .SetUnitType(_defaultUnit)
            .BuildResult("End_Value");

        var builder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<Double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InternalUpdateEnd))
            .SetSourceValue(endBoundedValue);

        AddImperialSupportIfNeeded(builder);

        endNumericProperty = builder.BuildResult("End_Default_Property");
    }

    /// <summary>
    /// Returns the end value with what is known of the current start and range values.
    /// </summary>
    /// <returns>Computed end value.</returns>
    private Double GetEndValue()
    {
        // If any of the three units is NoUnit, no conversion is possible and the raw values are
        // added: Start 10 and Range 50 give 60.
        if (_defaultUnit == UnitType.NoUnit
            || Start.Unit == UnitType.NoUnit
            || Range.Unit == UnitType.NoUnit)
        {
            return Start.Value + Range.Value;
        }
        // Otherwise both values are converted into the axis unit before adding, so Start and Range
        // may be in units other than End's.
        return UnitUtils.Convert(Start.Value, Start.Unit, _defaultUnit) + UnitUtils.Convert(Range.Value, Range.Unit, _defaultUnit);
    }

    /// <summary>
    /// Adds imperial unit support for numeric property builder if applicable.
    /// </summary>
    /// <param name="numericPropertyBuilder">Numeric property to apply imperial unit to.</param>
    private void AddImperialSupportIfNeeded(NumericPropertyBuilder<double> numericPropertyBuilder)
    {
        // Only distance axes get unit parameters for both metric and nominal distance, and they
        // start in the distance unit chosen in the tool-wide units setting. Other units build
        // plain properties.
        if (_defaultUnit == UnitType.MetricDistance || _defaultUnit == UnitType.NominalDistance)
        {
            numericPropertyBuilder
            .AddUnitParameters(UnitType.MetricDistance, new[] { 0.01, 0.1, 1d, 10d }, 1, 2)
            .AddUnitParameters(UnitType.NominalDistance, new[] { 0.001, 0.05, 0.5, 1d }, 0.5, 3)
            .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue);
        }
    }
    #endregion Logic

    #region Events

    /// <summary>
    /// Writes the new sum into the current End bounded value in place, without rebuilding End.
    /// </summary>
    private void OnStartRangeValueChange()
    {
        Double value = GetEndValue();
        _endBounded.SetValue(value);
    }

    private void OnStartUnitChange()
    {
        // Acts only when the Start unit differs from the axis unit: the axis adopts that unit and
        // End is rebuilt in it.
        if (!Equals(_startNumericPropertyDecorator.Unit, _defaultUnit))
        {
            SetUnit(_startNumericPropertyDecorator.Unit);
            UpdateEndNumericProperty();
        }
    }

    private void OnRangeUnitChange()
    {
        // Same rule for a Range unit change. Start keeps its own unit, which GetEndValue converts.
        if (!Equals(_rangeNumericPropertyDecorator.Unit, _defaultUnit))
        {
            SetUnit(_rangeNumericPropertyDecorator.Unit);
            UpdateEndNumericProperty();
        }
    }
    #endregion Events
}
