// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Data
{
    /// <summary>
    /// A read-only view of a discrete axis in another unit of the same category; it follows the source axis until
    /// disposed.
    /// </summary>
    public class UnitConvertibleDiscreteAxis : IReadOnlyDiscreteAxis, IDisposable
    {
        private readonly IReadOnlyDiscreteAxis _source;
        private bool _disposed;

        /// <summary>
        /// Creates the view of <paramref name="source"/> in <paramref name="unit"/>.
        /// </summary>
        public UnitConvertibleDiscreteAxis(IReadOnlyDiscreteAxis source, UnitType unit)
        {
            _source = source ?? throw new ArgumentNullException(nameof(source));
            Unit = unit;
            _source.Changed += OnSourceChanged;
        }

        /// <inheritdoc />
        public event Action<object> Changed;

        /// <inheritdoc />
        public UnitType Unit { get; }

        /// <inheritdoc />
        public bool IsEmpty => _source.IsEmpty;

        /// <inheritdoc />
        public double Start => ToUnit(_source.Start);

        /// <inheritdoc />
        public double End => ToUnit(_source.End);

        /// <inheritdoc />
        public double Range => End - Start;

        /// <inheritdoc />
        public double Resolution => System.Math.Abs(ToUnit(_source.Resolution) - ToUnit(0.0));

        /// <inheritdoc />
        public int Count => _source.Count;

        /// <inheritdoc />
        public int ToInt(double value)
        {
            return _source.ToInt(FromUnit(value));
        }

        /// <inheritdoc />
        public double ToDouble(int index)
        {
            return ToUnit(_source.ToDouble(index));
        }

        /// <inheritdoc />
        public bool IsValueMatchResolution(double value)
        {
            return _source.IsValueMatchResolution(FromUnit(value));
        }

        /// <inheritdoc />
        public IReadOnlyAxis CloneAxis()
        {
            return CloneDiscreteAxis();
        }

        /// <inheritdoc />
        public IReadOnlyDiscreteAxis CloneDiscreteAxis()
        {
            return new DiscreteAxis(Unit, Start, Range, Comparison.AreApproximatelyEqual(Resolution, 0.0) ? 1.0 : Resolution);
        }

        /// <summary>
        /// Stops following the source axis.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _source.Changed -= OnSourceChanged;
        }

        private double ToUnit(double value) => UnitUtils.Convert(value, _source.Unit, Unit);

        private double FromUnit(double value) => UnitUtils.Convert(value, Unit, _source.Unit);

        private void OnSourceChanged(object sender)
        {
            Changed?.Invoke(this);
        }
    }
}
