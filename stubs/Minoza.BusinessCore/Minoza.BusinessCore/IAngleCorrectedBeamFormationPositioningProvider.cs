// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Data;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// Positions of the beams of a formation, angle corrected (surface by depth).
    /// </summary>
    public interface IAngleCorrectedBeamFormationPositioningProvider
    {
        /// <summary>Raised when the formation changes.</summary>
        event EventHandler FormationChanged;

        /// <summary>Gets the surface axis covered by the beams.</summary>
        IReadOnlyAxis SurfaceAxis { get; }

        /// <summary>Gets the depth axis covered by the beams.</summary>
        IReadOnlyAxis DepthAxis { get; }

        /// <summary>Gets the positions along the beam of a context.</summary>
        IPositionAccessor<AngleCorrectedPosition> GetContextPosition(int contextId);

        /// <summary>Gets the positions along the beam of a context within a gate.</summary>
        IPositionAccessor<AngleCorrectedPosition> GetContextGatePosition(int contextId, int gateId);

        /// <summary>Gets the context whose beam is the closest to a position.</summary>
        int GetClosestContext(AngleCorrectedPosition position);
    }
}
