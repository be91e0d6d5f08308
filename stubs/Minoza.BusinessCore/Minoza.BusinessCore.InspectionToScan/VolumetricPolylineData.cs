// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// A total focusing method column of a cycle: a vertical polyline under the probe.
    /// </summary>
    public sealed class VolumetricPolylineData : IVolumetricPolylineData
    {
        private readonly float[] _amplitudes;
        private readonly VolumePosition[] _positions;

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumetricPolylineData"/> class.
        /// </summary>
        /// <param name="amplitudes">The amplitudes of the points.</param>
        /// <param name="index">The position of the column on the index axis, in metres.</param>
        /// <param name="depthAxis">The depth axis of the column, in metres.</param>
        public VolumetricPolylineData(float[] amplitudes, float index, IReadOnlyDiscreteAxis depthAxis)
        {
            _amplitudes = amplitudes;
            DepthAxis = depthAxis;
            _positions = Enumerable.Range(0, amplitudes.Length)
                .Select(point => new VolumePosition { Scan = 0f, Index = index, Depth = (float)depthAxis.ToDouble(point) })
                .ToArray();
            float maximum = amplitudes.Length == 0 ? 0f : amplitudes.Max();
            AmplitudeAxis = new DiscreteAxis(UnitType.Percent, 0.0, System.Math.Max(100.0, maximum), 1.0);
        }

        /// <inheritdoc />
        public int PointCount => _amplitudes.Length;

        /// <inheritdoc />
        public IReadOnlyList<float> Amplitudes => _amplitudes;

        /// <inheritdoc />
        public IReadOnlyList<VolumePosition> Positions => _positions;

        /// <inheritdoc />
        public IReadOnlyAxis AmplitudeAxis { get; }

        /// <inheritdoc />
        public IReadOnlyAxis DepthAxis { get; }

        /// <inheritdoc />
        public float AmplitudeAt(int index)
        {
            return _amplitudes[index];
        }

        /// <inheritdoc />
        public VolumePosition PositionAt(int index)
        {
            return _positions[index];
        }
    }
}
