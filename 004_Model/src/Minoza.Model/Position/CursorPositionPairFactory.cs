/*
 * Builds a delta cursor pair from a measure accessor and a reference accessor. The increment list,
 * default increment and decimal digit count all come from the unit of the measure position. The
 * strategy picks either the simple or the absolute pair type, and the moving-mode property given
 * at construction is shared by every pair this factory creates.
 */
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Tool;

namespace Minoza.Model.Position
{
  internal class CursorPositionPairFactory
  {
    #region Properties

    private readonly IChoiceProperty<CursorMovingMode> _movingModeAccessor;

    #endregion

    #region Construction

    public CursorPositionPairFactory(IChoiceProperty<CursorMovingMode> movingModeAccessor)
    {
      // The moving mode is required, because each created pair reads it to decide how cursor
      // changes propagate.
      if (movingModeAccessor == null)
      {
        throw new ArgumentNullException("movingModeAccessor");
      }

      _movingModeAccessor = movingModeAccessor;
    }

    #endregion

    #region Public Methods

    public IPositionPairWithDelta Create(IPositionAccessor measureAccessor,
                                         IPositionAccessor referenceAccessor,
                                         CursorPositionDeltaStrategy deltaStrategy)
    {
      // Only the measure position's unit is used to derive the defaults below; the reference
      // accessor's unit is not consulted.
      UnitType unitType = measureAccessor.Position.Unit;

      var increments = UnitProperties.GetDefaultIncrementList(unitType);
      double defaultIncrement = UnitProperties.GetDefaultIncrement(unitType);
      int decimalDigitCount = UnitProperties.GetDefaultDecimalDigitCount(unitType);

      switch (deltaStrategy)
      {
        // Both constructed pairs receive the same defaults and the same fixed debug name.
        case CursorPositionDeltaStrategy.Simple:
          return new SimpleDeltaCursorPositionPair(measureAccessor,
                                                   referenceAccessor,
                                                   _movingModeAccessor,
                                                   increments,
                                                   defaultIncrement,
                                                   decimalDigitCount,
                                                   "CursorPositionPairFactory");

        case CursorPositionDeltaStrategy.Absolute:
          return new AbsoluteDeltaCursorPositionPair(measureAccessor,
                                                     referenceAccessor,
                                                     _movingModeAccessor,
                                                     increments,
                                                     defaultIncrement,
                                                     decimalDigitCount,
                                                     "CursorPositionPairFactory");
      }

      // Reached for any strategy value other than Simple or Absolute, including integers cast to
      // the enum.
      throw new NotSupportedException($"Invalid or unsupported delta strategy '{deltaStrategy}'.");
    }

    #endregion
  }
}
