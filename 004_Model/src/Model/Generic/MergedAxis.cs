/*
 * Keeps a discrete axis that spans the union of a set of child axes sharing one unit: its start is
 * the smallest child start and its end the largest child end. Each change to the set, and each
 * Changed event from a child, recalculates these bounds. The inner axis is resized, and Changed
 * raised, only when the bounds actually move. Conversion and resolution queries are passed
 * straight to the inner DiscreteAxis.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Data;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;

namespace Minoza.Model.Generic
{
    internal class MergedAxis : IReadOnlyDiscreteAxis
    {
        #region fields

        /// <summary>
        /// Start and end used when there are no child axes, which makes the merged axis empty.
        /// </summary>
        private const double DefaultPosition = 0;

        private readonly DiscreteAxis _discreteAxis;
        private readonly List<IReadOnlyAxis> _axes = new List<IReadOnlyAxis>();

        #endregion

        #region properties

        public event Action<object> Changed;

        /// <summary>
        /// True when start and end are approximately equal, including the no-children case where
        /// both are DefaultPosition.
        /// </summary>
        public bool IsEmpty { get; private set; } = true;

        public UnitType Unit => _discreteAxis.Unit;

        public double Start => _discreteAxis.Start;

        public double End => _discreteAxis.End;

        public double Range => _discreteAxis.Range;

        public double Resolution => _discreteAxis.Resolution;

        public int Count => _discreteAxis.Count;

        #endregion

        #region constructors

        public MergedAxis(UnitType type)
        {
            _discreteAxis = new DiscreteAxis(type);
        }

        #endregion

        #region IReadOnlyAxis

        public IReadOnlyAxis CloneAxis()
        {
            throw new NotSupportedException("Cannot clone a merged axis");
        }

        #endregion

        #region IReadOnlyDiscreteAxis

        public int ToInt(double value)
        {
            return _discreteAxis.ToInt(value);
        }

        public double ToDouble(int value)
        {
            return _discreteAxis.ToDouble(value);
        }

        public bool IsValueMatchResolution(double value)
        {
            return _discreteAxis.IsValueMatchResolution(value);
        }

        public IReadOnlyDiscreteAxis CloneDiscreteAxis()
        {
            throw new NotSupportedException("Cannot clone a merged axis");
        }

        #endregion

        #region public methods

        /// <summary>
        /// Rejects null axes and axes whose unit differs from this axis. Adding the same axis twice
        /// stores and subscribes it twice, and each Remove undoes one of those.
        /// </summary>
        public void Add(IReadOnlyAxis axis)
        {
            EnsureCanAdd(axis);
            _axes.Add(axis);
            Subscribe(axis);
            UpdateValues();
        }

        /// <summary>
        /// Returns false and changes nothing when the axis is not in the set.
        /// </summary>
        public bool Remove(IReadOnlyAxis axis)
        {
            bool isRemoved = _axes.Remove(axis);

            if (!isRemoved)
            {
                return false;
            }

            UnSubscribe(axis);
            UpdateValues();
            return true;
        }

        /// <summary>
        /// Handlers are removed while the list still holds the axes; clearing first would leave the
        /// children subscribed.
        /// </summary>
        public void Clear()
        {
            UnSubscribeAll();
            _axes.Clear();
            UpdateValues();
        }

        /// <summary>
        /// Replaces the whole set with a single recalculation at the end rather than one per axis.
        /// </summary>
        public void Swap(IEnumerable<IReadOnlyAxis> axes)
        {
            UnSubscribeAll();
            _axes.Clear();
            _axes.AddRange(axes);
            foreach (IReadOnlyAxis axis in _axes)
            {
                Subscribe(axis);
            }
            UpdateValues();
        }

        #endregion

        #region private methods

        private void EnsureCanAdd(IReadOnlyAxis axis)
        {
            axis.ThrowIfNull(nameof(axis));
            EnsureAxisUnitMatchesOther(axis);
        }

        private void EnsureAxisUnitMatchesOther(IReadOnlyAxis axis)
        {
            var unitMatches = axis.Unit == Unit;
            if (! unitMatches)
            {
                throw new ArgumentException("Added axis unit type does not match other axes.");
            }
        }

        private void UpdateValues()
        {
            CalculateMinStartAndMaxEnd(out double start, out double end);
            SetValues(start, end);
        }

        private void SetValues(double start, double end)
        {
            // When both bounds are approximately equal to the current ones, IsEmpty, the inner
            // axis and Changed are all left alone. For example, adding [2, 8] to a set already
            // spanning [0, 10] changes nothing.
            if (AreAllEquals(start, end))
            {
                return;
            }

            IsEmpty = GetIsEmpty(start, end);
            _discreteAxis.ResizeEnd(start, end);
            RaiseChanged();
        }
        
        private bool AreAllEquals(double start, double end)
        {
            return Comparison.AreApproximatelyEqual(Start, start) &&
                   Comparison.AreApproximatelyEqual(End, end);
        }

        /// <summary>
        /// An empty set yields DefaultPosition for both ends instead of the seed values used below.
        /// </summary>
        private void CalculateMinStartAndMaxEnd(out double start, out double end)
        {
            if (_axes.Count == 0)
            {
                CalculateNoChildrenStartAndEnd(out start, out end);
                return;
            }
            
            CalculateMinStartMaxEnd(_axes, out start, out end);
        }

        private void RaiseChanged()
        {
            Changed?.Invoke(this);
        }

        #endregion

        #region event handling

        private void Subscribe(IReadOnlyAxis axis)
        {
            axis.Changed += OnChildAxisChanged;
        }

        private void UnSubscribeAll()
        {
            foreach (IReadOnlyAxis axis in _axes)
            {
                UnSubscribe(axis);
            }
        }

        private void UnSubscribe(IReadOnlyAxis axis)
        {
            axis.Changed -= OnChildAxisChanged;
        }

        private void OnChildAxisChanged(object obj)
        {
            UpdateValues();
        }

        #endregion

        #region static methods

        private static bool GetIsEmpty(double start, double end)
        {
            return Comparison.AreApproximatelyEqual(start, end);
        }

        private static void CalculateNoChildrenStartAndEnd(out double start, out double end)
        {
            start = DefaultPosition;
            end = DefaultPosition;
        }

        /// <summary>
        /// Seeding with double.MaxValue and double.MinValue lets the first axis set both bounds.
        /// Example: children [0, 10] and [15, 20] give start 0 and end 20, covering the gap between
        /// them.
        /// </summary>
        private static void CalculateMinStartMaxEnd(IEnumerable<IReadOnlyAxis> axes, out double start, out double end)
        {
            start = double.MaxValue;
            end = double.MinValue;
            foreach (IReadOnlyAxis axis in axes)
            {
                start = Math.Min(start, axis.Start);
                end = Math.Max(end, axis.End);
            }
        }

        #endregion
    }
}
