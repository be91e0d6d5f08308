// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Data
{
    /// <summary>
    /// A writable discrete axis: <see cref="Count"/> samples from <see cref="Start"/>, <see cref="Resolution"/>
    /// apart, so that Range = (Count - 1) * Resolution. Every change raises <see cref="Changed"/>.
    /// </summary>
    public class DiscreteAxis : IReadOnlyDiscreteAxis
    {
        private double _start;
        private double _range;
        private double _resolution = 1.0;
        private int _count = 1;

        /// <summary>
        /// Creates an empty axis (one sample at 0, resolution 1) in <paramref name="unit"/>.
        /// </summary>
        public DiscreteAxis(UnitType unit)
        {
            Unit = unit;
        }

        /// <summary>
        /// Creates a copy of <paramref name="source"/>.
        /// </summary>
        public DiscreteAxis(IReadOnlyDiscreteAxis source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            Unit = source.Unit;
            _start = source.Start;
            _range = source.Range;
            _resolution = source.Resolution;
            _count = source.Count;
        }

        /// <summary>
        /// Creates an axis from its start, range and resolution.
        /// </summary>
        public DiscreteAxis(UnitType unit, double start, double range, double resolution)
        {
            Unit = unit;
            _start = start;
            _range = range;
            _resolution = CheckResolution(resolution);
            _count = CountOf(range, _resolution);
        }

        /// <inheritdoc />
        public event Action<object> Changed;

        /// <inheritdoc />
        public UnitType Unit { get; }

        /// <inheritdoc />
        public bool IsEmpty => Comparison.AreApproximatelyEqual(_range, 0.0);

        /// <summary>
        /// The first sample; setting it moves the axis, keeping range and resolution.
        /// </summary>
        public double Start
        {
            get => _start;
            set => Set(value, _range, _resolution, _count);
        }

        /// <inheritdoc />
        public double End => _start + _range;

        /// <summary>
        /// The span of the axis; setting it keeps start and resolution and recounts the samples.
        /// </summary>
        public double Range
        {
            get => _range;
            set => Set(_start, value, _resolution, CountOf(value, _resolution));
        }

        /// <summary>
        /// The distance between samples; setting it keeps start and range and recounts the samples.
        /// </summary>
        public double Resolution
        {
            get => _resolution;
            set
            {
                double resolution = CheckResolution(value);
                Set(_start, _range, resolution, CountOf(_range, resolution));
            }
        }

        /// <inheritdoc />
        public int Count => _count;

        /// <summary>
        /// Creates an axis from its start, end and resolution.
        /// </summary>
        public static DiscreteAxis CreateStartEnd(UnitType unit, double start, double end, double resolution)
        {
            return new DiscreteAxis(unit, start, end - start, resolution);
        }

        /// <summary>
        /// Keeps start and range and spreads <paramref name="count"/> samples over them.
        /// </summary>
        public void ChangeCount(int count)
        {
            ResizeStartRangeCount(_start, _range, count);
        }

        /// <summary>
        /// Sets the start and end, keeping the resolution and recounting the samples.
        /// </summary>
        public void ResizeEnd(double start, double end)
        {
            double range = end - start;
            Set(start, range, _resolution, CountOf(range, _resolution));
        }

        /// <summary>
        /// Sets start, range and number of samples; the resolution follows (1 when there is one sample or no range).
        /// </summary>
        public void ResizeStartRangeCount(double start, double range, int count)
        {
            if (count < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(count), "An axis has at least one sample.");
            }

            double resolution = count == 1 || Comparison.AreApproximatelyEqual(range, 0.0) ? 1.0 : range / (count - 1);
            Set(start, range, resolution, count);
        }

        /// <inheritdoc />
        public int ToInt(double value)
        {
            return (int)System.Math.Round((value - _start) / _resolution);
        }

        /// <inheritdoc />
        public double ToDouble(int index)
        {
            return _start + index * _resolution;
        }

        /// <inheritdoc />
        public bool IsValueMatchResolution(double value)
        {
            double steps = (value - _start) / _resolution;
            return Comparison.AreApproximatelyEqual(steps, System.Math.Round(steps));
        }

        /// <inheritdoc />
        public IReadOnlyAxis CloneAxis()
        {
            return new DiscreteAxis(this);
        }

        /// <inheritdoc />
        public IReadOnlyDiscreteAxis CloneDiscreteAxis()
        {
            return new DiscreteAxis(this);
        }

        private void Set(double start, double range, double resolution, int count)
        {
            if (_start.Equals(start) && _range.Equals(range) && _resolution.Equals(resolution) && _count == count)
            {
                return;
            }

            _start = start;
            _range = range;
            _resolution = resolution;
            _count = count;
            Changed?.Invoke(this);
        }

        private static double CheckResolution(double resolution)
        {
            if (!(resolution > 0))
            {
                throw new ArgumentOutOfRangeException(nameof(resolution), "The resolution must be positive.");
            }

            return resolution;
        }

        private static int CountOf(double range, double resolution)
        {
            if (Comparison.AreApproximatelyEqual(range, 0.0))
            {
                return 1;
            }

            return (int)System.Math.Floor(System.Math.Abs(range) / resolution + 1e-9) + 1;
        }
    }
}
