/*
 * Keeps the bounding box of a set of non-negative positions as a min and a max position, and
 * widens it on each UpdateExtrema call. From that box it derives per-axis sizes, the total
 * position count, a linear id for a position and inside-the-box tests. Axis sizes for axes 0 to 2
 * and the count are cached lazily. UpdateExtrema and Clear invalidate both caches, so any value
 * read after an update is recomputed from the new bounds. Most queries require the box to be
 * initialized, which is judged from the max position's dimension.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Minoza.DataComponent;

namespace Minoza.DataAbstraction.RAWCycleDataFile {
  public class PositionExtrema : ICloneable<PositionExtrema> {
    /// <summary>
    /// Upper bound on the count computed by LazyUpdatePositionCount, so the result can be returned
    /// as an int.
    /// </summary>
    public const int MaximumPositionQuantity = int.MaxValue;

    private PositionUnitType _unitType;

    private EditablePosition _maxPosition;
    private EditablePosition _minPosition;

    /// <summary>
    /// Cached count; -1 means not yet computed, and PositionsCount recomputes it on demand.
    /// </summary>
    private int _positionsCount = -1;

    /// <summary>
    /// Holds either nothing or the sizes of axes 0, 1 and 2, which AxisSizeAsUint32 fills all at
    /// once; an empty list means the sizes are stale.
    /// </summary>
    private List<uint> _axisSizeCache;
    

    public PositionExtrema(PositionUnitType unitType = default) {
      _unitType = unitType;
      Clear();
    }

    /// <summary>
    /// Builds the box from two corners, and only corners that report IsValid contribute. Negative
    /// indices in either argument throw ArgumentException before anything is set. _unitType must be
    /// assigned before Clear because Clear builds the two positions with it.
    /// </summary>
    public PositionExtrema(IPosition minPos, IPosition maxPos) {
      RequirePositionPositive(minPos);
      RequirePositionPositive(maxPos);
      _unitType = minPos.Unit;
      Clear();
      if(minPos.IsValid) {
        UpdateExtrema(minPos);
      }
      if(maxPos.IsValid) {
        UpdateExtrema(maxPos);
      }
    }

    public void Clear() {
      _maxPosition = new EditablePosition(_unitType);
      _minPosition = new EditablePosition(_unitType);
      _positionsCount = -1;
      _axisSizeCache = new List<uint>();
    }

    public void UpdateExtrema(IPosition position) {
      // Invalidates both caches because the bounds may have changed; they are rebuilt on the next
      // query.
      RequirePositionPositive(position);
      _maxPosition.Max(position);
      _minPosition.Min(position);
      _positionsCount = -1;
      _axisSizeCache.Clear();
    }

    public int PositionsCount() {
      if (_positionsCount < 0) {
        LazyUpdatePositionCount();
      }
      return _positionsCount;
    }

    /// <summary>
    /// Throws when no position has set the dimension. Otherwise it forces the count computation, so
    /// an oversize box surfaces here as ArgumentOutOfRangeException.
    /// </summary>
    public void Validate() {
      if(!IsInitialized()) {
        throw new InvalidProgramException("Patch size in not initialized");
      }
      if(_positionsCount < 0) {
        LazyUpdatePositionCount();
      }
    }
    public Position MaxPosition() {
      return _maxPosition;
    }

    public Position MinPosition() {
      return _minPosition;
    }

    public bool IsInitialized() {
      return Dimension != PositionDimension.NotSet;
    }

    public PositionDimension Dimension => _maxPosition.Dimension;

    public int DimensionQuantity() {
      return _maxPosition.Index.Count;
    }

    /// <summary>
    /// Maps a position to a row-major linear id using the cached axis sizes, with the last axis
    /// varying fastest. Example in 3D with axis 1 size 4 and axis 2 size 5: position (1, 2, 3)
    /// gives 1*4*5 + 2*5 + 3 = 33. An empty index returns -1. Only the Polymerization unit is
    /// accepted, and it must also match this box's unit.
    /// </summary>
    public long PositionUniqueId(Position position) {
      RequirePositionPositive(position);
      if(!IsInitialized()) {
        throw new InvalidOperationException("Patch dimension is not set");
      }
      if(position.Index.Count == 0) {
        return -1;
      }
      if(position.Unit != PositionUnitType.Polymerization) {
        throw new NotSupportedException($"{nameof(PositionUniqueId)} has not been tested with {position.Unit}");
      }
      if(position.Unit != _unitType) {
        throw new ArgumentException($"{nameof(position)} must be {_unitType}");
      }

      if(position.Index.Count != DimensionQuantity()) {
        throw new ArgumentException("Position does not have same dimension than predefined patch");
      }
      if(position.Dimension == PositionDimension.One) {
        return position.Index[0];
      }

      if(position.Dimension == PositionDimension.Two) {
        // p0 is a long, so multiplying it by the uint axis size is done in 64 bits.
        long p0 = position.Index[0];
        uint axis1Size = Axis1SizeAsUint32();
        return position.Index[1] + p0 * axis1Size;
      }

      if(position.Dimension == PositionDimension.Three) {
        long p0 = position.Index[0];
        uint axis1Size = Axis1SizeAsUint32();
        long p1 = position.Index[1];

        uint axis2Size = Axis2SizeAsUint32();
        long p2 = position.Index[2];
        return p0 * axis1Size * axis2Size + p1 * axis2Size + p2;
      }

      throw new NotImplementedException();
    }


    public uint Axis0SizeAsUint32() {
      return AxisSizeAsUint32(0);
    }

    public uint Axis1SizeAsUint32() {
      return AxisSizeAsUint32(1);
    }

    public uint Axis2SizeAsUint32() {
      return AxisSizeAsUint32(2);
    }

    /// <summary>
    /// Passing 0 applies no extra tolerance on axis 1.
    /// </summary>
    public bool IsPositionInside(Position position) {
      return IsPositionInside(position, 0);
    }
    /// <summary>
    /// indexAxisCount only relaxes the lower bound of axis 1 (see
    /// IsPositionInsideAxisNoValidation). Returns false at the first axis that is outside.
    /// </summary>
    public bool IsPositionInside(Position position, int indexAxisCount) {
      ValidateExceptions(position);
      int axisQuantity = DimensionQuantity();
      for(int axis = 0; axis < axisQuantity; axis++) {
        if(!IsPositionInsideAxisNoValidation(position, axis, indexAxisCount)) {
          return false;
        }
      }
      return true;
    }

    public bool IsPositionInsideAxis(Position position, int axisIndex, int indexAxisCount) {
      ValidateExceptions(position);
      return IsPositionInsideAxisNoValidation(position, axisIndex, indexAxisCount);
    }

    /// <summary>
    /// The index lists are resized before CopyFrom, and the caches are copied so the clone does not
    /// have to recompute them.
    /// </summary>
    public PositionExtrema Clone() {
      PositionExtrema clone = new PositionExtrema(_unitType);
      clone._minPosition.ResizeIndex(_minPosition.Index.Count);
      clone._minPosition.CopyFrom(_minPosition);
      clone._maxPosition.ResizeIndex(_maxPosition.Index.Count);
      clone._maxPosition.CopyFrom(_maxPosition);
      clone._positionsCount = _positionsCount;
      clone._axisSizeCache.AddRange(_axisSizeCache);
      return clone;
    }

    public override string ToString() {
      return $"Extremum = {_minPosition}, {_maxPosition}";
    }

    #region Internals

    /// <summary>
    /// The first call after an invalidation computes all three axis sizes at once, storing axes
    /// beyond the dimension count as 0. axisIndex must be 0, 1 or 2; any other value makes the List
    /// indexer throw ArgumentOutOfRangeException.
    /// </summary>
    internal uint AxisSizeAsUint32(int axisIndex) {
      if(_axisSizeCache.Count == 0) {
        _axisSizeCache.Add(ComputeAxisSizeAsUint32(0));
        _axisSizeCache.Add(ComputeAxisSizeAsUint32(1));
        _axisSizeCache.Add(ComputeAxisSizeAsUint32(2));
      }
      return _axisSizeCache[axisIndex];
    }
    #endregion

    #region Helpers

    private void ValidateExceptions(IPosition position) {
      if(!IsInitialized()) {
        throw new InvalidOperationException("Patch dimension is not set");
      }
      if(position.Index.Count != DimensionQuantity()) {
        throw new ArgumentException("Position does not have same dimension than predefined patch");
      }
    }

    private bool IsPositionInsideAxisNoValidation(IPosition position,
                                                  int axisIndex,
                                                  int indexAxisCount) {
      
      long position_axis = position.Index[axisIndex];
      // On axis 1 the lower bound is lowered by indexAxisCount. With min 10, a value of 7 and
      // indexAxisCount 3, 7 + 3 is not below 10, so the axis counts as inside. The upper bound is
      // never relaxed.
      int axisIndexQuantity = (axisIndex == 1) ? indexAxisCount : 0;
      if(position_axis + axisIndexQuantity < _minPosition.Index[axisIndex]) {
        return false;
      }
      if(position_axis >  _maxPosition.Index[axisIndex]) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Size is inclusive: min 2 and max 5 give 5 - 2 + 1 = 4. Returns 0 for an axis the box does
    /// not have, and sizes at or above UInt32.MaxValue throw.
    /// </summary>
    private uint ComputeAxisSizeAsUint32(int axisIndex) {
      if(DimensionQuantity() > axisIndex) {
        long position_min = _minPosition.Index[axisIndex];
        long position_max = _maxPosition.Index[axisIndex];
        long Axis_quantity = position_max - position_min + 1;
        if(Axis_quantity < 0) {
          throw new InvalidProgramException("Patch size: negative axis quantity, this is invalid!");
        }
        if(Axis_quantity >= UInt32.MaxValue) {
          throw new ArgumentException($"Patch size: axis quantity > uint.MaxValue {UInt32.MaxValue}");
        }
        return (uint)Axis_quantity;
      }
      return 0;
    }

    /// <summary>
    /// Multiplies the axis sizes in double so the product of up to three uint sizes cannot wrap
    /// before the int range check. Zero sizes are skipped. Example: sizes 3 and 4 give 12.
    /// </summary>
    private void LazyUpdatePositionCount() {
      if(!IsInitialized()) {
        //return 0 positions if position extremum is not set
        _positionsCount = 0;
        return;
      } 
      double dPositionsCount = 1;
      for(int axis = 0; axis < DimensionQuantity(); axis++) {
        uint axisSize = AxisSizeAsUint32(axis);
        if(axisSize > 0) {
          dPositionsCount = dPositionsCount * axisSize;
        }
      }
      if(dPositionsCount < 0) {
        throw new InvalidProgramException("Patch has negative positions quantity: This shouldn't happen!");
      }
      if(dPositionsCount > MaximumPositionQuantity) {
        throw new ArgumentOutOfRangeException(
            $"Patch is too big {dPositionsCount}.  " +
            $"It should contains < int.MaxValue {MaximumPositionQuantity} count!");
      }
      _positionsCount = (int)dPositionsCount;
    }

    /// <summary>
    /// Zero passes; only values below zero throw.
    /// </summary>
    private static void RequirePositionPositive(IPosition position) {
      for(int i = 0; i<position.Index.Count;i++) {
        if(position.Index[i] < 0) {
          throw new ArgumentException("Position must use positive values");
        }
      }
    }
    #endregion
  }
}
