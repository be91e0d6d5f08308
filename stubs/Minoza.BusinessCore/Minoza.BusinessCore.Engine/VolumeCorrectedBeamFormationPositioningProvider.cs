// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// Positions of the beams of a formation, volume corrected: index and depth in micrometres, one leg per beam.
    /// </summary>
    internal sealed class VolumeCorrectedBeamFormationPositioningProvider : IVolumeCorrectedBeamFormationPositioningProvider
    {
        private const double MicrometresPerMetre = 1e6;
        private readonly BeamGeometry _geometry;
        private readonly DiscreteAxis _indexAxis = new DiscreteAxis(UnitType.Micrometer);
        private readonly DiscreteAxis _depthAxis = new DiscreteAxis(UnitType.Micrometer);

        /// <summary>
        /// Creates the provider of the beams of a geometry.
        /// </summary>
        internal VolumeCorrectedBeamFormationPositioningProvider(BeamGeometry geometry)
        {
            _geometry = geometry;
            Update();
        }

        /// <inheritdoc />
        public event EventHandler FormationChanged;

        /// <inheritdoc />
        public IReadOnlyAxis VolumetricIndexAxis => _indexAxis;

        /// <inheritdoc />
        public IReadOnlyAxis VolumetricDepthAxis => _depthAxis;

        /// <inheritdoc />
        public IEnumerable<IPositionAccessor<VolumePosition>> GetContextPositions(int contextId)
        {
            yield return Position(contextId, null);
        }

        /// <inheritdoc />
        public IEnumerable<IPositionAccessor<VolumePosition>> GetContextGatePositions(int contextId, int gateId)
        {
            yield return Position(contextId, gateId);
        }

        /// <inheritdoc />
        public int GetClosestContext(VolumePosition position)
        {
            return _geometry.GetClosestContext(position.Index / MicrometresPerMetre, position.Depth / MicrometresPerMetre);
        }

        /// <summary>Updates the axes after the formation changed, and tells it.</summary>
        internal void Update()
        {
            _geometry.GetExtent(out double indexStart, out double indexEnd, out double depthStart, out double depthEnd);
            _indexAxis.ResizeStartRangeCount(indexStart * MicrometresPerMetre, (indexEnd - indexStart) * MicrometresPerMetre, 2);
            _depthAxis.ResizeStartRangeCount(depthStart * MicrometresPerMetre, (depthEnd - depthStart) * MicrometresPerMetre, 2);
            FormationChanged?.Invoke(this, EventArgs.Empty);
        }

        private IPositionAccessor<VolumePosition> Position(int contextId, int? gateId)
        {
            _geometry.GetBeam(contextId, gateId, out double x0, out double y0, out double x1, out double y1);
            return new BeamPosition<VolumePosition>(
                new VolumePosition { Index = (float)(x0 * MicrometresPerMetre), Depth = (float)(y0 * MicrometresPerMetre) },
                new VolumePosition { Index = (float)(x1 * MicrometresPerMetre), Depth = (float)(y1 * MicrometresPerMetre) });
        }
    }
}
