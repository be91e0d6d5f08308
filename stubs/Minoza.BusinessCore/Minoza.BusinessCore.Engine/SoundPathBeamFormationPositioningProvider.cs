// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using TwoDimensionalPoint = Minoza.Model.Layout.TwoDimensionalPoint;
using TwoDimensionalSegment = Minoza.Model.Layout.TwoDimensionalSegment;
using IContextGatePositioningProvider = Minoza.Model.UltrasoundTechnology.IContextGatePositioningProvider;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// Positions of the gates of the beams along the sound path: the context on one axis, the half path (metres) on the
    /// other.
    /// </summary>
    internal sealed class SoundPathBeamFormationPositioningProvider : IContextGatePositioningProvider
    {
        private readonly BeamGeometry _geometry;
        private readonly Func<uint, IGate> _gates;

        /// <summary>
        /// Creates the provider of the beams of a geometry.
        /// </summary>
        internal SoundPathBeamFormationPositioningProvider(BeamGeometry geometry, Func<uint, IGate> gates)
        {
            _geometry = geometry;
            _gates = gates;
        }

        /// <inheritdoc />
        public event EventHandler FormationChanged;

        /// <inheritdoc />
        public IReadOnlyList<TwoDimensionalSegment> GetContextGatePositions(int contextId, int gateId)
        {
            IGate gate = _gates((uint)gateId);
            return new List<TwoDimensionalSegment>
            {
                new TwoDimensionalSegment
                {
                    Start = new TwoDimensionalPoint(contextId, gate.Start.Value),
                    End = new TwoDimensionalPoint(contextId, gate.Start.Value + gate.Width.Value)
                }
            };
        }

        /// <summary>Tells that the formation changed.</summary>
        internal void Update()
        {
            FormationChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
