/*
 * Wraps a discrete axis as five bounded values (start, range, end, resolution and count) that
 * raise change notifications, plus a Changed event. One constructor takes a read-only axis and
 * builds five read-only copies, which are overwritten whenever the source axis raises Changed. The
 * other constructor takes a writable axis: start, range and resolution read and write it through a
 * getter and setter, while end and count stay refreshed copies. Only one of the two axis fields is
 * set, and each query picks whichever is non-null. Conversions and resolution checks are forwarded
 * to that axis.
 */
using System;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Data;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using Minoza.Model.Data;

namespace Minoza.Model.Layout.Axes
{
    public class DiscreteValueAxis : IDiscreteValueAxis
    {
        /// <summary>
        /// Set only by the read-only constructor; it is null in writable mode and after Dispose.
        /// </summary>
        private IReadOnlyDiscreteAxis _readOnlyDiscreteAxis;
        /// <summary>
        /// Set only by the writable constructor; it is null in read-only mode and after Dispose.
        /// </summary>
        private DiscreteAxis _discreteAxis;
        /// <summary>
        /// Shared by all five bounded values through their builders; the change handlers do their
        /// updates inside a locked scope of it.
        /// </summary>
        private NotificationLock _notificationLock;

        /// <summary>
        /// Last start value seen or written in writable mode, which lets the change handler skip
        /// the notification when the axis start has not really moved. The range and resolution
        /// fields below do the same job.
        /// </summary>
        private double _lastStartValue;

        private BoundedValue<double> _start;
        private double _lastRangeValue;
        private BoundedValue<double> _range;
        private BoundedValue<double> _end;
        private double _lastResolutionValue;
        private BoundedValue<double> _resolution;
        private BoundedValue<int> _count;

        public event Action<object> Changed;
        public IBoundedValue<double> Start => _start;
        public IBoundedValue<double> Range => _range;
        public IBoundedValue<double> End => _end;
        public IBoundedValue<double> Resolution => _resolution;
        public IBoundedValue<int> Count => _count;
        public AxisType Type { get; }
        /// <summary>
        /// Asks whichever axis this instance wraps.
        /// </summary>
        public bool IsEmpty => _readOnlyDiscreteAxis?.IsEmpty ?? _discreteAxis.IsEmpty;

        /// <summary>
        /// ownerName defaults to the calling member's name and is passed to each value builder
        /// together with the property name.
        /// </summary>
        public DiscreteValueAxis(AxisType axisType, IReadOnlyDiscreteAxis readOnlyDiscreteAxis, [CallerMemberName] string ownerName = null)
        {
            // Throws before any field is set if the axis is null.
            readOnlyDiscreteAxis.ThrowIfNull(nameof(readOnlyDiscreteAxis));

            _readOnlyDiscreteAxis = readOnlyDiscreteAxis;

            Type = axisType;

            _notificationLock = new NotificationLock(ValueBuilderPool.Instance.NotificationLock);

            // Subscribed before the copies are built; Dispose removes the subscription again.
            _readOnlyDiscreteAxis.Changed += OnInternalReadOnlyAxisChanged;

            _start = CreateReadOnlyBoundedValue(_readOnlyDiscreteAxis.Start, _readOnlyDiscreteAxis.Unit, ownerName, nameof(Start));
            _range = CreateReadOnlyBoundedValue(_readOnlyDiscreteAxis.Range, _readOnlyDiscreteAxis.Unit, ownerName, nameof(Range));
            _end = CreateReadOnlyBoundedValue(_readOnlyDiscreteAxis.End, _readOnlyDiscreteAxis.Unit, ownerName, nameof(End));
            _resolution = CreateReadOnlyBoundedValue(_readOnlyDiscreteAxis.Resolution, _readOnlyDiscreteAxis.Unit, ownerName, nameof(Resolution));
            // Count has no unit, so it is built with UnitType.NotAvailable.
            _count = CreateReadOnlyBoundedValue(_readOnlyDiscreteAxis.Count, UnitType.NotAvailable, ownerName, nameof(Count));
        }

        public DiscreteValueAxis(AxisType axisType, DiscreteAxis discreteAxis, [CallerMemberName] string ownerName = null)
        {
            discreteAxis.ThrowIfNull(nameof(discreteAxis));

            _discreteAxis = discreteAxis;

            Type = axisType;

            _notificationLock = new NotificationLock(ValueBuilderPool.Instance.NotificationLock);

            _discreteAxis.Changed += OnInternalWritableAxisChanged;

            // Seeds the last known values, so the first Changed event compares against the axis
            // state at construction time.
            _lastStartValue = _discreteAxis.Start;
            _lastRangeValue = _discreteAxis.Range;
            _lastResolutionValue = _discreteAxis.Resolution;

            // The getter reads the live axis, so Start, Range and Resolution always show the
            // current axis values. End and Count are read-only snapshots that
            // OnInternalWritableAxisChanged refreshes.
            _start = CreateWritableBoundedValue(() => _discreteAxis.Start, SetWritableAxisStart, _discreteAxis.Unit, ownerName, nameof(Start));
            _range = CreateWritableBoundedValue(() => _discreteAxis.Range, SetWritableAxisRange, _discreteAxis.Unit, ownerName, nameof(Range));
            _end = CreateReadOnlyBoundedValue(_discreteAxis.End, _discreteAxis.Unit, ownerName, nameof(End));
            _resolution = CreateWritableBoundedValue(() => _discreteAxis.Resolution, SetWritableAxisResolution, _discreteAxis.Unit, ownerName, nameof(Resolution));
            _count = CreateReadOnlyBoundedValue(_discreteAxis.Count, UnitType.NotAvailable, ownerName, nameof(Count));
        }

        /// <summary>
        /// Each field is checked for null and then cleared, so a second call does nothing more.
        /// </summary>
        public void Dispose()
        {
            if (_readOnlyDiscreteAxis != null)
            {
                _readOnlyDiscreteAxis.Changed -= OnInternalReadOnlyAxisChanged;
                _readOnlyDiscreteAxis = null;
            }

            if (_discreteAxis != null)
            {
                _discreteAxis.Changed -= OnInternalWritableAxisChanged;
                _discreteAxis = null;
            }

            _notificationLock?.Dispose();
            _notificationLock = null;

            _start?.Dispose();
            _start = null;
            _range?.Dispose();
            _range = null;
            _end?.Dispose();
            _end = null;
            _resolution?.Dispose();
            _resolution = null;
            _count?.Dispose();
            _count = null;
        }

        public bool IsValueInAxis(double value)
        {
            // Inclusive at both ends: with start 0 and end 10, both 0 and 10 are in the axis and
            // 10.5 is not.
            return value.IsSmallerThanOrEqual(_readOnlyDiscreteAxis?.End ?? _discreteAxis.End) && value.IsGreaterThanOrEqual(_readOnlyDiscreteAxis?.Start ?? _discreteAxis.Start);
        }

        public bool IsValueMatchResolution(double value)
        {
            return (_readOnlyDiscreteAxis ?? _discreteAxis).IsValueMatchResolution(value);
        }

        public int ToInt(double value)
        {
            return (_readOnlyDiscreteAxis ?? _discreteAxis).ToInt(value);
        }

        public double ToDouble(int value)
        {
            return (_readOnlyDiscreteAxis ?? _discreteAxis).ToDouble(value);
        }

        /// <summary>
        /// Builds a bounded value that holds its own copy of the value and changes only through
        /// SetValue, as the change handlers do.
        /// </summary>
        private BoundedValue<T> CreateReadOnlyBoundedValue<T>(T initialValue, UnitType unitType, string ownerName, string fieldName) where T : IComparable
        {
            BoundedValueBuilder<T> builder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<T>(ownerName: ownerName);
            builder.NotificationLock = _notificationLock;
            builder.SetUnitType(unitType);
            builder.SetValue(initialValue);
            builder.SetReadOnly();

            return builder.BuildResult(fieldName);
        }

        /// <summary>
        /// Builds a bounded value with no stored copy: reads go to the getter and writes go to the
        /// setter, both against the wrapped axis.
        /// </summary>
        private BoundedValue<T> CreateWritableBoundedValue<T>(Func<T> getter, Action<T> setter, UnitType unitType, string ownerName, string fieldName) where T : IComparable
        {
            BoundedValueBuilder<T> builder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<T>(ownerName: ownerName);
            builder.NotificationLock = _notificationLock;
            builder.SetUnitType(unitType);
            builder.SetValue(getter, setter);

            return builder.BuildResult(fieldName);
        }

        /// <summary>
        /// Copies all five values from the read-only axis and then raises Changed, all inside one
        /// locked scope of the shared notification lock.
        /// </summary>
        private void OnInternalReadOnlyAxisChanged(object obj)
        {
            using (_notificationLock.GetLockedScope())
            {
                _start.SetValue(_readOnlyDiscreteAxis.Start);
                _range.SetValue(_readOnlyDiscreteAxis.Range);
                _end.SetValue(_readOnlyDiscreteAxis.End);
                _resolution.SetValue(_readOnlyDiscreteAxis.Resolution);
                _count.SetValue(_readOnlyDiscreteAxis.Count);

                Changed?.Invoke(this);
            }
        }

        /// <summary>
        /// Getter-backed values hold no copy, so a change is found by comparing with the last known
        /// value and announced with NotifyValuePropertyChanged. End and Count are stored copies and
        /// are updated with SetValue instead. Changed is raised once at the end whether or not
        /// anything differed.
        /// </summary>
        private void OnInternalWritableAxisChanged(object obj)
        {
            using (_notificationLock.GetLockedScope())
            {
                double newStartValue = _discreteAxis.Start;
                if (!newStartValue.AreApproximatelyEqual(_lastStartValue))
                {
                    _lastStartValue = newStartValue;
                    _start.NotifyValuePropertyChanged();
                }

                double newRangeValue = _discreteAxis.Range;
                if (!newRangeValue.AreApproximatelyEqual(_lastRangeValue))
                {
                    _lastRangeValue = newRangeValue;
                    _range.NotifyValuePropertyChanged();
                }

                _end.SetValue(_discreteAxis.End);

                double newResolutionValue = _discreteAxis.Resolution;
                if (!newResolutionValue.AreApproximatelyEqual(_lastResolutionValue))
                {
                    _lastResolutionValue = newResolutionValue;
                    _resolution.NotifyValuePropertyChanged();
                }

                _count.SetValue(_discreteAxis.Count);

                Changed?.Invoke(this);
            }
        }

        /// <summary>
        /// Records the new value before writing it to the axis. A Changed event that the axis
        /// raises in response then finds the value equal and does not notify Start a second time.
        /// The range and resolution setters keep the same order.
        /// </summary>
        private void SetWritableAxisStart(double value)
        {
            _lastStartValue = value;
            _discreteAxis.Start = value;
        }

        private void SetWritableAxisRange(double value)
        {
            _lastRangeValue = value;
            _discreteAxis.Range = value;
        }

        private void SetWritableAxisResolution(double value)
        {
            _lastResolutionValue = value;
            _discreteAxis.Resolution = value;
        }
    }
}
