// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Keeps the position of a pitch-catch pair and the spacing of its probes, as the model sets them.
    /// </summary>
    public sealed class PitchCatchProbeAssembly : IPitchCatchProbeAssembly, IDisposable
    {
        private const double DistanceLimit = 10000.0;
        private const double DistanceResolution = 0.001;

        private readonly BoundedValue<double> _skew;
        private readonly BoundedValue<double> _scanOffset;
        private readonly BoundedValue<double> _indexOffset;
        private readonly BoundedValue<double> _crossingDepth;
        private readonly BoundedValue<double> _crossingDepthPercentage;
        private readonly BoundedValue<double> _probeCenterSeparation;

        /// <summary>
        /// Creates the pair of <paramref name="pulser"/> and <paramref name="receiver"/> at the part origin.
        /// </summary>
        public PitchCatchProbeAssembly(IConventionalProbe pulser, IConventionalProbe receiver)
        {
            Pulser = pulser ?? throw new ArgumentNullException(nameof(pulser));
            Receiver = receiver ?? throw new ArgumentNullException(nameof(receiver));
            _skew = new BoundedValueBuilder<double>(nameof(PitchCatchProbeAssembly))
                .SetValue(90.0)
                .SetFullBoundary(0.0, 359.9)
                .SetFixedResolution(0.1)
                .SetUnitType(UnitType.Degree)
                .BuildResult(nameof(Skew));
            _scanOffset = CreateDistance(nameof(ScanOffset), 0.0, -DistanceLimit);
            _indexOffset = CreateDistance(nameof(IndexOffset), 0.0, -DistanceLimit);
            _crossingDepth = CreateDistance(nameof(CrossingDepth), 0.0, 0.0);
            _probeCenterSeparation = CreateDistance(nameof(ProbeCenterSeparation), 0.0, 0.0);
            _crossingDepthPercentage = new BoundedValueBuilder<double>(nameof(PitchCatchProbeAssembly))
                .SetValue(0.0)
                .SetFullBoundary(0.0, 100.0)
                .SetFixedResolution(0.1)
                .SetUnitType(UnitType.Percent)
                .BuildResult(nameof(CrossingDepthPercentage));
        }

        /// <summary>
        /// The pulser probe of the pair.
        /// </summary>
        public IConventionalProbe Pulser { get; }

        /// <summary>
        /// The receiver probe of the pair.
        /// </summary>
        public IConventionalProbe Receiver { get; }

        /// <inheritdoc/>
        public IBoundedValue<double> Skew => _skew;

        /// <inheritdoc/>
        public IBoundedValue<double> ScanOffset => _scanOffset;

        /// <inheritdoc/>
        public IBoundedValue<double> IndexOffset => _indexOffset;

        /// <inheritdoc/>
        public IBoundedValue<double> CrossingDepth => _crossingDepth;

        /// <inheritdoc/>
        public IBoundedValue<double> CrossingDepthPercentage => _crossingDepthPercentage;

        /// <inheritdoc/>
        public IBoundedValue<double> ProbeCenterSeparation => _probeCenterSeparation;

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            _skew.Dispose();
            _scanOffset.Dispose();
            _indexOffset.Dispose();
            _crossingDepth.Dispose();
            _crossingDepthPercentage.Dispose();
            _probeCenterSeparation.Dispose();
        }

        private static BoundedValue<double> CreateDistance(string name, double value, double minimum)
        {
            return new BoundedValueBuilder<double>(nameof(PitchCatchProbeAssembly))
                .SetValue(value)
                .SetFullBoundary(minimum, DistanceLimit)
                .SetFixedResolution(DistanceResolution)
                .SetUnitType(UnitType.Millimeter)
                .BuildResult(name);
        }
    }
}
