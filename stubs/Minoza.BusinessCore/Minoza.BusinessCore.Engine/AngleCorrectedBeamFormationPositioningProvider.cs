// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// Positions of the beams of a formation, angle corrected: surface and depth in metres.
    /// </summary>
    internal sealed class AngleCorrectedBeamFormationPositioningProvider : IAngleCorrectedBeamFormationPositioningProvider
    {
        private readonly BeamGeometry _geometry;
        private readonly DiscreteAxis _surfaceAxis = new DiscreteAxis(UnitType.Meter);
        private readonly DiscreteAxis _depthAxis = new DiscreteAxis(UnitType.Meter);

        /// <summary>
        /// Creates the provider of the beams of a geometry.
        /// </summary>
        internal AngleCorrectedBeamFormationPositioningProvider(BeamGeometry geometry)
        {
            _geometry = geometry;
            Update();
        }

        /// <inheritdoc />
        public event EventHandler FormationChanged;

        /// <inheritdoc />
        public IReadOnlyAxis SurfaceAxis => _surfaceAxis;

        /// <inheritdoc />
        public IReadOnlyAxis DepthAxis => _depthAxis;

        /// <inheritdoc />
        public IPositionAccessor<AngleCorrectedPosition> GetContextPosition(int contextId)
        {
            return Position(contextId, null);
        }

        /// <inheritdoc />
        public IPositionAccessor<AngleCorrectedPosition> GetContextGatePosition(int contextId, int gateId)
        {
            return Position(contextId, gateId);
        }

        /// <inheritdoc />
        public int GetClosestContext(AngleCorrectedPosition position)
        {
            return _geometry.GetClosestContext(position.Surface, position.Depth);
        }

        /// <summary>Updates the axes after the formation changed, and tells it.</summary>
        internal void Update()
        {
            _geometry.GetExtent(out double surfaceStart, out double surfaceEnd, out double depthStart, out double depthEnd);
            _surfaceAxis.ResizeStartRangeCount(surfaceStart, surfaceEnd - surfaceStart, 2);
            _depthAxis.ResizeStartRangeCount(depthStart, depthEnd - depthStart, 2);
            FormationChanged?.Invoke(this, EventArgs.Empty);
        }

        private IPositionAccessor<AngleCorrectedPosition> Position(int contextId, int? gateId)
        {
            _geometry.GetBeam(contextId, gateId, out double x0, out double y0, out double x1, out double y1);
            return new BeamPosition<AngleCorrectedPosition>(
                new AngleCorrectedPosition { Surface = (float)x0, Depth = (float)y0 },
                new AngleCorrectedPosition { Surface = (float)x1, Depth = (float)y1 });
        }
    }
}
