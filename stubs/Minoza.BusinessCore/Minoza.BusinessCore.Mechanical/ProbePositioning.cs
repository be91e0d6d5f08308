// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// Keeps the offsets and skew of a probe.
    /// </summary>
    public sealed class ProbePositioning : IProbePositioning, IDisposable
    {
        private const double OffsetLimit = 10000.0;
        private const double OffsetResolution = 0.001;
        private const double SkewResolution = 0.1;

        private readonly BoundedValue<double> _skew;
        private readonly BoundedValue<double> _scanOffset;
        private readonly BoundedValue<double> _indexOffset;

        /// <summary>
        /// Creates a positioning at the part origin, skew 90 degrees (probe looking along the index axis).
        /// </summary>
        public ProbePositioning()
        {
            _skew = new BoundedValueBuilder<double>(nameof(ProbePositioning))
                .SetValue(90.0)
                .SetFullBoundary(0.0, 359.9)
                .SetFixedResolution(SkewResolution)
                .SetUnitType(UnitType.Degree)
                .BuildResult(nameof(Skew));
            _scanOffset = CreateOffset(nameof(ScanOffset));
            _indexOffset = CreateOffset(nameof(IndexOffset));
        }

        /// <inheritdoc/>
        public IBoundedValue<double> Skew => _skew;

        /// <inheritdoc/>
        public IBoundedValue<double> ScanOffset => _scanOffset;

        /// <inheritdoc/>
        public IBoundedValue<double> IndexOffset => _indexOffset;

        /// <inheritdoc/>
        public void Update()
        {
            _skew.NotifyValuePropertyChanged();
            _scanOffset.NotifyValuePropertyChanged();
            _indexOffset.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Brings the positioning back to the part origin and the default skew.
        /// </summary>
        public void Reset()
        {
            _skew.SetValue(90.0);
            _scanOffset.SetValue(0.0);
            _indexOffset.SetValue(0.0);
        }

        /// <summary>
        /// Takes the offsets and skew of <paramref name="source"/>.
        /// </summary>
        public void CopyFrom(IProbePositioning source)
        {
            _skew.SetValue(source.Skew.Value);
            _scanOffset.SetValue(source.ScanOffset.Value);
            _indexOffset.SetValue(source.IndexOffset.Value);
        }

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            _skew.Dispose();
            _scanOffset.Dispose();
            _indexOffset.Dispose();
        }

        private static BoundedValue<double> CreateOffset(string name)
        {
            return new BoundedValueBuilder<double>(nameof(ProbePositioning))
                .SetValue(0.0)
                .SetFullBoundary(-OffsetLimit, OffsetLimit)
                .SetFixedResolution(OffsetResolution)
                .SetUnitType(UnitType.Millimeter)
                .BuildResult(name);
        }
    }
}
