/*
 * Tracks the begin and end cursor positions on the left, top, bottom and right scan planes of one
 * selected group. For each of these eight combinations it builds a position accessor in the
 * configured unit and stores the accessor's Position property, keyed by axis and then by position
 * type. It also attaches a trigger that passes every value change to one shared action.
 * InitializeWithGroup must run before FindPosition can return anything; running it again disposes
 * the previous accessors and triggers and rebuilds them for the new group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BaseUtil.Net.Disposable;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;

using Minoza.Model.Data;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Position
{
  internal class PositionObserver : IDisposable
  {
    #region Fields

    private readonly IPositionAccessorBuilder _positionAccessorBuilder;
    private readonly UnitType _unitType;
    private IGroup _selectedGroup;

    /// <summary>
    /// The outer dictionary gets a key for every AxisType value once, in the constructor; only the
    /// inner dictionaries are cleared and refilled, and axes other than the four scan planes stay
    /// empty.
    /// </summary>
    private Dictionary<AxisType, Dictionary<PositionType, INumericProperty<double>>> _positions;
    private readonly DisposableComposite _disposables;

    #endregion Fields

    #region Construction

    public PositionObserver(IPositionAccessorBuilder positionAccessorBuilder, UnitType unitType = UnitType.Millimeter)
    {
      _positionAccessorBuilder = positionAccessorBuilder;
      _unitType = unitType;

      InitializePositionsDictionary();
      _disposables = new DisposableComposite();
    }

    private void InitializePositionsDictionary()
    {
      _positions = new Dictionary<AxisType, Dictionary<PositionType, INumericProperty<double>>>();
      // Distinct drops enum members that share a numeric value, which would otherwise make
      // Dictionary.Add throw on a duplicate key.
      foreach (AxisType axisType in Enum.GetValues(typeof(AxisType)).Cast<AxisType>().Distinct())
      {
        _positions.Add(axisType, new Dictionary<PositionType, INumericProperty<double>>());
      }
    }

    #endregion Construction

    #region Public methods
    public void InitializeWithGroup(IGroup group, Action<double> onPositionChangedAction)
    {
      // Stored first because GetDistancePositionAccessor reads the group's ID while building each
      // accessor.
      _selectedGroup = group;
      InitializeCursorPositions(onPositionChangedAction);
    }

    private void InitializeCursorPositions(Action<double> onPositionChangedAction)
    {
      // Old accessors and triggers are released before the inner dictionaries are cleared; without
      // the reset, Add would throw on position types that are already present.
      ClearDisposables();
      ResetPositionsDictionary();

      InitializeCursorPosition(AxisType.LeftScanPlane, PositionType.End, onPositionChangedAction);
      InitializeCursorPosition(AxisType.LeftScanPlane, PositionType.Begin, onPositionChangedAction);

      InitializeCursorPosition(AxisType.TopScanPlane, PositionType.End, onPositionChangedAction);
      InitializeCursorPosition(AxisType.TopScanPlane, PositionType.Begin, onPositionChangedAction);

      InitializeCursorPosition(AxisType.BottomScanPlane, PositionType.Begin, onPositionChangedAction);
      InitializeCursorPosition(AxisType.BottomScanPlane, PositionType.End, onPositionChangedAction);

      InitializeCursorPosition(AxisType.RightScanPlane, PositionType.Begin, onPositionChangedAction);
      InitializeCursorPosition(AxisType.RightScanPlane, PositionType.End, onPositionChangedAction);
    }

    private void ClearDisposables()
    {
      // After Dispose the composite is cleared, so it can collect the next group's accessors and
      // triggers; an empty composite is left alone.
      if (_disposables.Any())
      {
        _disposables.Dispose();
        _disposables.Clear();
      }
    }

    private void ResetPositionsDictionary()
    {
      foreach (var position in _positions)
      {
        position.Value.Clear();
      }
    }

    private void InitializeCursorPosition(
      AxisType axisType,
      PositionType positionType,
      Action<double> action)
    {
      IPositionAccessor beginAccessor =
        GetDistancePositionAccessor(axisType, positionType);

      // The property goes into the lookup, and its accessor goes into the disposables, which keeps
      // it alive until the next initialisation or Dispose.
      _positions[axisType].Add(positionType, beginAccessor.Position);
      _disposables.Add(beginAccessor);

      // All eight triggers call the same action, which receives only the new value, not which
      // cursor changed.
      _disposables.Add(
        PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
          beginAccessor.Position,
          action));
    }

    private IPositionAccessor GetDistancePositionAccessor(AxisType axisType, PositionType positionType)
    {
      // Reset is called first because the same builder instance builds all eight accessors in
      // turn.
      return _positionAccessorBuilder
        .Reset()
        .FromGroup(_selectedGroup.ID)
        .FromAxisType(axisType)
        .FromPositionType(positionType)
        .WithUnit(_unitType)
        .Build($"{axisType} {positionType} reading accessor");
    }

    /// <summary>
    /// Returns null for any combination that has not been built, for example before
    /// InitializeWithGroup or after Dispose.
    /// </summary>
    public INumericProperty<double> FindPosition(AxisType axisType, PositionType positionType)
    {
      INumericProperty<double> result = null;
      if (_positions.ContainsKey(axisType)
        && _positions[axisType].ContainsKey(positionType))
      {
        result = _positions[axisType][positionType];
      }

      return result;
    }

    public void Dispose()
    {
      // Clears the lookup first so FindPosition returns null, then releases the accessors and
      // triggers.
      ResetPositionsDictionary();
      ClearDisposables();
    }

    #endregion Public methods
  }
}
