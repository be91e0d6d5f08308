/*
 * Represents every position in the inclusive box between two corner positions, for one to three
 * axes, with a count, a membership test and forward and reverse enumeration. The constructor
 * clones the corners, gets the count and bounds from PositionExtrema, and builds one forward and
 * one reverse enumerator that every GetEnumerator call reuses. Each enumerator steps boxed axis
 * indexers like an odometer, with the first indexer varying fastest, and writes their values into
 * one cached position that Current hands out as a clone. Because these enumerator objects are
 * shared, each may be held by only one client at a time until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Minoza.DataComponent;
using Position = Minoza.DataComponent.Position;

namespace Minoza.DataAbstraction.RAWCycleDataFile {
  public class SimplePositionCollection : IBidirectionalPositionCollection {
    private readonly PositionDimension _dimension;

    private readonly IPosition _from;
    private readonly IPosition _to;
    private readonly PositionExtrema _extrema;
    /// <summary>
    /// Maps enumeration level to position axis: entry 0 names the axis that varies fastest.
    /// </summary>
    private readonly int[] _axisEnumerationOrder;

    #region Collection

    public long LongCount() {
      return _count;
    }

    /// <summary>
    /// The cast loses nothing because the count comes from PositionsCount, which throws rather than
    /// exceed int.MaxValue, or is 0.
    /// </summary>
    public int Count => (int)_count;

    private long _count = 0;

    #endregion

    /// <summary>
    /// Points at either the forward or the reverse instance; GetEnumerator hands out whichever it
    /// points at at that moment.
    /// </summary>
    private InternalPositionEnumerator _defaultEnumerator;
    private readonly InternalPositionEnumerator _forwardEnumerator;
    private readonly InternalPositionEnumerator _reverseEnumerator;

    /// <summary>
    /// Concurrency supported only if only one instance of default enumerator exists
    /// You may invert the enumeration order using DefaultEnumeratorIsReversed
    /// </summary>
    public bool DefaultEnumeratorIsReversed {
      get => _defaultEnumerator == _reverseEnumerator;
      // Interlocked.Exchange swaps the reference atomically. An enumerator already handed out
      // keeps running in its own direction.
      set {
        if (value) {
            Interlocked.Exchange(ref _defaultEnumerator, _reverseEnumerator);
        }
        else {
            Interlocked.Exchange(ref _defaultEnumerator, _forwardEnumerator);
        }
      }
    }

    /// <summary>
    /// Empty collection of the given dimension. All three enumerator slots share the
    /// EmptyEnumerator singleton, and _from, _to and _extrema stay null, so Contains must not reach
    /// _extrema while the count is 0.
    /// </summary>
    public SimplePositionCollection(PositionDimension dimension) {
      _count = 0;
      _dimension = dimension;
      _defaultEnumerator = EmptyEnumerator.Instance;
      _forwardEnumerator = _defaultEnumerator;
      _reverseEnumerator = _defaultEnumerator;
    }

    /// <summary>
    /// Throws for null corners, mismatched or unset dimensions, and an order array whose length
    /// differs from the index count. Negative indices are rejected by the PositionExtrema
    /// constructor.
    /// </summary>
    public SimplePositionCollection(IPosition from, IPosition to, int[] axisEnumerationOrder = null) {
      if (from is null) {
        throw new ArgumentNullException(nameof(from));
      }
      if (to is null) {
        throw new ArgumentNullException(nameof(to));
      }
      if (from.Dimension != to.Dimension) {
        throw new ArgumentException("Position from and to must be have dimension quantity");
      }
      if(from.Dimension == PositionDimension.NotSet) {
        throw new ArgumentException("Positions dimension are invalid");
      }
      if(axisEnumerationOrder != null) {
        if(from.Index.Count != axisEnumerationOrder.Length) {
          throw new ArgumentException("There should be as many axisEnumerationOrder as there is Dimensions");
        }
        _axisEnumerationOrder = new int[axisEnumerationOrder.Length];
        // Copied so later changes to the caller's array do not alter the enumeration.
        axisEnumerationOrder.CopyTo(_axisEnumerationOrder, 0);
      }
      else {
        // Identity order, e.g. {0, 1, 2} in 3D, makes axis 0 vary fastest.
        _axisEnumerationOrder = Enumerable.Range(0, from.Index.Count).ToArray();
      }

      _dimension = from.Dimension;
      _from = from.Clone();
      _to = to.Clone();
      _extrema = new PositionExtrema(from, to);
      // The count must be set before the enumerators are created, because both factories return
      // the empty enumerator when it is 0.
      _count = _extrema.PositionsCount();
      _forwardEnumerator = CreateForwardEnumerator();
      _reverseEnumerator = CreateReverseEnumerator();
      _defaultEnumerator = _forwardEnumerator;
    }

    public PositionDimension Dimension => _dimension;

    public bool Contains(Position position) {
      if(position == null) {
        throw new ArgumentNullException(nameof(position));
      }
      if(position.Dimension != Dimension) {
        throw new ArgumentException($"Invalid position dimension, should be {Dimension}");
      }
      // The count check comes first, so a collection built with the dimension-only constructor,
      // whose _extrema is null, answers false without touching it. A position whose index count
      // differs from the box throws ArgumentException inside IsPositionInside.
      return (_count != 0) && (_extrema.IsPositionInside(position));
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

    /// <summary>
    /// Marks the shared enumerator as in use. For a non-empty collection, a second call before the
    /// first result is disposed throws NotSupportedException, and every call returns the same
    /// instance.
    /// </summary>
    public System.Collections.Generic.IEnumerator<Position> GetEnumerator() {
      _defaultEnumerator.IncrementReferenceCount();
      return _defaultEnumerator;
    }

    /// <summary>
    /// While the default is not reversed this is the same object GetEnumerator returns, so holding
    /// one blocks the other.
    /// </summary>
    public System.Collections.Generic.IEnumerator<Position> GetForwardEnumerator() {
      _forwardEnumerator.IncrementReferenceCount();
      return _forwardEnumerator;
    }

    public System.Collections.Generic.IEnumerator<Position> GetReverseEnumerator() {
      _reverseEnumerator.IncrementReferenceCount();
      return _reverseEnumerator;
    }

    /// <summary>
    /// Dispatches on dimension; dimensions above three throw NotImplementedException.
    /// </summary>
    private InternalPositionEnumerator CreateForwardEnumerator() {
      if(_count == 0) {
        return EmptyEnumerator.Instance;
      }
      if (Dimension == PositionDimension.One) {
        return Enumerator_1D.Factory.CreateForwardEnumerable(_from, _to);
      } 
      if (Dimension == PositionDimension.Two) {
        return Enumerator_2D.Factory.CreateForwardEnumerable(_from, _to, _axisEnumerationOrder);
      } 
      if(Dimension == PositionDimension.Three) {
        return Enumerator_3D.Factory.CreateForwardEnumerable(_from, _to, _axisEnumerationOrder);
      }
      throw new NotImplementedException();
    }

    private InternalPositionEnumerator CreateReverseEnumerator() {
      if (_count == 0) {
        return EmptyEnumerator.Instance;
      }
      if (Dimension == PositionDimension.One) {
        return Enumerator_1D.Factory.CreateBackwardEnumerable(_from, _to);
      }
      if (Dimension == PositionDimension.Two) {
        return Enumerator_2D.Factory.CreateBackwardEnumerable(_from, _to, _axisEnumerationOrder);
      }
      if (Dimension == PositionDimension.Three) {
        return Enumerator_3D.Factory.CreateBackwardEnumerable(_from, _to, _axisEnumerationOrder);
      }
      throw new NotImplementedException();
    }

    #region Enumerators Helpers

    /// <summary>
    /// Steps one position axis from the from value up to the to value, inclusive. Held in an
    /// IAxisIndexerConstraint field, the struct is boxed, so MoveNext and Reset change the boxed
    /// copy the enumerator keeps.
    /// </summary>
    private struct ForwardIndexer : IAxisIndexerConstraint {
      private readonly long _from;
      private readonly long _to;
      private readonly int _axisIndexInPosition;
      private long _currentValue;

      internal ForwardIndexer(IPosition from, IPosition to, int axisIndexInPosition) {
        _axisIndexInPosition = axisIndexInPosition;
        _from = from.Index[_axisIndexInPosition];
        _to = to.Index[_axisIndexInPosition];
        _currentValue = _from;
      }
      public long CurrentValue {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get {
          return _currentValue;
        }
      }

      public int AxisIndexInPosition {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get {
          return _axisIndexInPosition;
        }
      }

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public void Reset() {
        _currentValue = _from;
      }

      /// <summary>
      /// Reports whether a step was still available, then steps anyway. From 3 to 5, successive
      /// calls return true (value 4), true (value 5), false (value 6). After a false the value
      /// stays past the range until Reset.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public bool MoveNext() {
        bool hasNext = _currentValue < _to;
        _currentValue += 1;
        return hasNext;
      }
    }

    /// <summary>
    /// Mirror of ForwardIndexer: it starts at the to value and counts down to the from value.
    /// </summary>
    private struct BackwardIndexer : IAxisIndexerConstraint {
      private readonly long _from;
      private readonly long _to;
      private readonly int _axisIndexInPosition;
      private long _currentValue;

      internal BackwardIndexer(IPosition from, IPosition to, int axisIndexInPosition) {
        _axisIndexInPosition = axisIndexInPosition;
        // from and to are swapped here so _from holds the starting value, which Reset returns to.
        _from = to.Index[_axisIndexInPosition];
        _to = from.Index[_axisIndexInPosition];
        _currentValue = _from;
      }
      public long CurrentValue {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get {
          return _currentValue;
        }
      }

      public int AxisIndexInPosition {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get {
          return _axisIndexInPosition;
        }
      }

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public void Reset() {
        _currentValue = _from;
      }

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public bool MoveNext() {
        bool hasNext = _currentValue > _to;
        _currentValue -= 1;
        return hasNext;
      }
    }

    #endregion

    /// <summary>
    /// Single-client guard shared by the 1D, 2D and 3D enumerators. The flag is 1 from
    /// IncrementReferenceCount until Dispose calls DecrementReferenceCount.
    /// </summary>
    private class OneInstanceChecker
    {
      const int TRUE = 1;
      const int FALSE = 0;
      private int _isInUse = FALSE;

      protected OneInstanceChecker() {
        Interlocked.Exchange(ref _isInUse, FALSE);
      }

      public bool IsInUse() {
        return Volatile.Read(ref _isInUse) == TRUE;
      }

      public void IncrementReferenceCount() {
        if(IsInUse()) {
          throw new NotSupportedException("SimplePositionCollection enumerator supports only one client at a time.  Dispose previously used enumerator before calling again");
        }
        Interlocked.Exchange(ref _isInUse, TRUE);
      }

      public void DecrementReferenceCount() {
        Interlocked.Exchange(ref _isInUse, FALSE);
      }
    }
    #region EmptyEnumerator

    /// <summary>
    /// Serves empty collections. Its reference-count methods do nothing, so any number of clients
    /// can hold it, and it yields no positions.
    /// </summary>
    private sealed class EmptyEnumerator : InternalPositionEnumerator {
      public static readonly EmptyEnumerator Instance = new EmptyEnumerator();

      public void Dispose() {
        
      }

      public bool MoveNext() {
        return false;
      }

      public void Reset() {
        
      }

      public Position Current => null;

      object System.Collections.IEnumerator.Current => null;

      public bool IsInUse() {
        return false;
      }

      public void IncrementReferenceCount() {
      
      }
      public void DecrementReferenceCount() {
      
      }
    }

    #endregion

    #region Enumerator1D

    /// <summary>
    /// Enumerates a single axis, reusing one cached position across steps. Current returns a clone
    /// of it, or null before the first MoveNext and after the end.
    /// </summary>
    private class Enumerator_1D :OneInstanceChecker, InternalPositionEnumerator {
      private Position _currentPosition;

      private EditablePosition _cachedPosition;

      private readonly IAxisIndexerConstraint _firstAxis;

      private bool _iterationStarted = false;
      object System.Collections.IEnumerator.Current => _currentPosition?.Clone();
      Position System.Collections.Generic.IEnumerator<Position>.Current => _currentPosition?.Clone();

      private Enumerator_1D(IAxisIndexerConstraint firstAxis, PositionUnitType unit) {
        _firstAxis = firstAxis;
        // The one-element array fixes the cached position's index length; the first MoveNext
        // overwrites its value.
        _cachedPosition = new EditablePosition(new long[] { _firstAxis.CurrentValue }, unit);
        Reset();
      }

      /// <summary>
      /// The first call yields the start value without stepping; later calls step the indexer and
      /// yield until it is exhausted. Forward from 3 to 5 yields 3, 4, 5; backward yields 5, 4, 3.
      /// </summary>
      public bool MoveNext() {
        if(!_iterationStarted) {
          _iterationStarted = true;
          _currentPosition = _cachedPosition;
          _firstAxis.Reset();
          UpdateCachedPosition();
          return true;
        }
        if(_firstAxis.MoveNext()) {
          UpdateCachedPosition();
          return true;
        }
        _currentPosition = null;
        return false;
      }

      public void Reset() {
        _firstAxis.Reset();
        _iterationStarted = false;
        _currentPosition = null;
      }

      /// <summary>
      /// Dispose both rewinds and clears the single-client flag, so GetEnumerator can hand out the
      /// same instance again.
      /// </summary>
      public void Dispose() {
        Reset();
        DecrementReferenceCount();
      }

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      private void UpdateCachedPosition() {
        // The index list is written in place between the get and release calls, so no new position
        // is built per step.
        List<long> cachedPositionIndex = _cachedPosition.DangerousGetAccessToIndex();
        cachedPositionIndex[0] = _firstAxis.CurrentValue;
        _cachedPosition.DangerousReleaseAccessToIndex();
      }

      public static class Factory {
        public
            static
            Enumerator_1D
            CreateForwardEnumerable(IPosition from, IPosition to) {
          ForwardIndexer firstAxis = new ForwardIndexer(from, to, 0);
          return new Enumerator_1D(firstAxis, from.Unit);
        }

        public
            static
            Enumerator_1D
            CreateBackwardEnumerable(IPosition from, IPosition to) {
          BackwardIndexer firstAxis = new BackwardIndexer(from, to, 0);
          return new Enumerator_1D(firstAxis, from.Unit);
        }
      }
    }

    #endregion

    #region Enumerator2D

    /// <summary>
    /// Two-axis odometer: the first indexer runs through its whole range, then the second advances
    /// once and the first is reset.
    /// </summary>
    private sealed class Enumerator_2D :OneInstanceChecker, InternalPositionEnumerator {
      private Position _currentPosition;

      private EditablePosition _cachedPosition;

      private readonly IAxisIndexerConstraint _firstAxis;
      private readonly IAxisIndexerConstraint _secondAxis;

      private bool _iterationStarted = false;
      object System.Collections.IEnumerator.Current => _currentPosition?.Clone();
      Position System.Collections.Generic.IEnumerator<Position>.Current => _currentPosition?.Clone();

      private Enumerator_2D( IAxisIndexerConstraint firstAxis,
                             IAxisIndexerConstraint secondAxis,
                             PositionUnitType unit) {
        _firstAxis = firstAxis;
        _secondAxis = secondAxis;
        _cachedPosition = new EditablePosition(new long[]{
          _firstAxis.CurrentValue,
          _secondAxis.CurrentValue
        }, unit);
        Reset();
      }


      /// <summary>
      /// Example with identity order from (0,0) to (1,2): yields (0,0), (1,0), (0,1), (1,1), (0,2),
      /// (1,2), six positions matching the count 2*3.
      /// </summary>
      public bool MoveNext() {
        if(!_iterationStarted) {
          _iterationStarted = true;
          _currentPosition = _cachedPosition;
          _firstAxis.Reset();
          _secondAxis.Reset();
          UpdateCachedPosition();
          return true;
        }
        if(_firstAxis.MoveNext()) {
          UpdateCachedPosition();
          return true;
        }
        if(_secondAxis.MoveNext()) {
          _firstAxis.Reset();
          UpdateCachedPosition();
          return true;
        }

        _currentPosition = null;
            return false;
          }
    
          /// <summary>
          /// The indexers are not rewound here; the first MoveNext after Reset resets them.
          /// </summary>
          public void Reset() {
            _iterationStarted = false;
            _currentPosition = null;
          }

      public void Dispose() {
        Reset();
        DecrementReferenceCount();
      }

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      private void UpdateCachedPosition() {
        List<long> cachedPositionIndex = _cachedPosition.DangerousGetAccessToIndex();
        // AxisIndexInPosition routes each indexer's value to its own position axis, which is how
        // axisEnumerationOrder takes effect.
        cachedPositionIndex[_firstAxis.AxisIndexInPosition] = _firstAxis.CurrentValue;
        cachedPositionIndex[_secondAxis.AxisIndexInPosition] = _secondAxis.CurrentValue;
        _cachedPosition.DangerousReleaseAccessToIndex();
      }

      public static class Factory {
        public
          static
          Enumerator_2D
          CreateForwardEnumerable(IPosition from, IPosition to, int[] axisEnumerationOrder) {
              // axisEnumerationOrder[0] names the axis that varies fastest; with {1, 0}, axis 1
              // changes on every step.
              ForwardIndexer firstAxis = new ForwardIndexer(from, to, axisEnumerationOrder[0]);
              ForwardIndexer secondAxis = new ForwardIndexer(from, to, axisEnumerationOrder[1]);
              return new Enumerator_2D(firstAxis, secondAxis, from.Unit);
        }

        public
          static
          Enumerator_2D
          CreateBackwardEnumerable(IPosition from, IPosition to, int[] axisEnumerationOrder) {
              BackwardIndexer firstAxis = new BackwardIndexer(from, to, axisEnumerationOrder[0]);
              BackwardIndexer secondAxis = new BackwardIndexer(from, to, axisEnumerationOrder[1]);
              return new Enumerator_2D(firstAxis, secondAxis, from.Unit);
        }
      }
    }

    #endregion

    #region Enumerator3D

    /// <summary>
    /// Three-axis form of the same odometer: the second indexer advances when the first is
    /// exhausted, and the third when both are.
    /// </summary>
    private sealed class Enumerator_3D : OneInstanceChecker, InternalPositionEnumerator {
      private Position _currentPosition;

      private EditablePosition _cachedPosition;

      private readonly IAxisIndexerConstraint _firstAxis;
      private readonly IAxisIndexerConstraint _secondAxis;
      private readonly IAxisIndexerConstraint _thirdAxis;

      private bool _iterationStarted = false;
      object System.Collections.IEnumerator.Current => _currentPosition?.Clone();
      Position System.Collections.Generic.IEnumerator<Position>.Current => _currentPosition?.Clone();

      private Enumerator_3D(IAxisIndexerConstraint firstAxis,
                            IAxisIndexerConstraint secondAxis,
                            IAxisIndexerConstraint thirdAxis,
                            PositionUnitType unit) {
        _firstAxis = firstAxis;
        _secondAxis = secondAxis;
        _thirdAxis = thirdAxis;
        _cachedPosition = new EditablePosition(new long[]{
          _firstAxis.CurrentValue,
          _secondAxis.CurrentValue,
          _thirdAxis.CurrentValue
        }, unit);
        Reset();
      }


      /// <summary>
      /// The first call yields the start corner. Each time a level is exhausted, the lower levels
      /// are reset and the next level advances. When from does not exceed to on any axis, the
      /// number of yields is the product of the three inclusive axis lengths.
      /// </summary>
      public bool MoveNext() {
        if(!_iterationStarted) {
          _iterationStarted = true;
          _currentPosition = _cachedPosition;
          _firstAxis.Reset();
          _secondAxis.Reset();
          _thirdAxis.Reset();
          UpdateCachedPosition();
          return true;
        }
        if(_firstAxis.MoveNext()) {
          UpdateCachedPosition();
          return true;
        }
        if(_secondAxis.MoveNext()) {
          _firstAxis.Reset();
          UpdateCachedPosition();
          return true;
        }
        if(_thirdAxis.MoveNext()) {
          _firstAxis.Reset();
          _secondAxis.Reset();
          UpdateCachedPosition();
          return true;
        }
        _currentPosition = null;
        return false;
      }

      public void Reset() {
        _iterationStarted = false;
        _currentPosition = null;
      }

      /// <summary>
      /// Clears the single-client flag after rewinding, as in the 1D and 2D enumerators.
      /// </summary>
      public void Dispose() {
        Reset();
        DecrementReferenceCount();
      }

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      private void UpdateCachedPosition() {
        List<long> cachedPositionIndex = _cachedPosition.DangerousGetAccessToIndex();
        cachedPositionIndex[_firstAxis.AxisIndexInPosition] = _firstAxis.CurrentValue;
        cachedPositionIndex[_secondAxis.AxisIndexInPosition] = _secondAxis.CurrentValue;
        cachedPositionIndex[_thirdAxis.AxisIndexInPosition] = _thirdAxis.CurrentValue;
        _cachedPosition.DangerousReleaseAccessToIndex();
      }

      public static class Factory {

        /// <summary>
        /// Use axisEnumerationOrder to map each axis from position to Enumeration
        /// Example: axisEnumerationOrder = {2, 1, 0} correspond to an inversion Axis 0 and Axis 2
        /// AxisEnumerationOrder.Length == Position.Dimension(3)
        /// </summary>
        public static Enumerator_3D CreateForwardEnumerable(IPosition from, IPosition to, int[] axisEnumerationOrder) {
          ForwardIndexer firstAxis = new ForwardIndexer(from, to, axisEnumerationOrder[0]);
          ForwardIndexer secondAxis = new ForwardIndexer(from, to, axisEnumerationOrder[1]);
          ForwardIndexer thirdAxis = new ForwardIndexer(from, to, axisEnumerationOrder[2]);
          return new Enumerator_3D(firstAxis, secondAxis, thirdAxis, from.Unit);
        }

        /// <summary>
        /// Use axisEnumerationOrder to map each axis from position to Enumeration
        /// Example: axisEnumerationOrder = {2, 1, 0} correspond to an inversion Axis 0 and Axis 2
        /// AxisEnumerationOrder.Length == Position.Dimension(3)
        /// </summary>
        public static Enumerator_3D CreateBackwardEnumerable(IPosition from, IPosition to, int[] axisEnumerationOrder) {
          // Backward indexers start at the to value on every axis, so the first yield is the to
          // corner and the last is the from corner.
          BackwardIndexer firstAxis = new BackwardIndexer(from, to, axisEnumerationOrder[0]);
          BackwardIndexer secondAxis = new BackwardIndexer(from, to, axisEnumerationOrder[1]);
          BackwardIndexer thirdAxis = new BackwardIndexer(from, to, axisEnumerationOrder[2]);
          return new Enumerator_3D(firstAxis, secondAxis, thirdAxis, from.Unit);
        }
      }
    }


    #endregion
  }
}
