// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Data;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// Positions of the beams of a formation, volume corrected (index by depth).
    /// </summary>
    public interface IVolumeCorrectedBeamFormationPositioningProvider
    {
        /// <summary>Raised when the formation changes.</summary>
        event EventHandler FormationChanged;

        /// <summary>Gets the index axis covered by the beams.</summary>
        IReadOnlyAxis VolumetricIndexAxis { get; }

        /// <summary>Gets the depth axis covered by the beams.</summary>
        IReadOnlyAxis VolumetricDepthAxis { get; }

        /// <summary>Gets the positions along the beam of a context, one per leg.</summary>
        IEnumerable<IPositionAccessor<VolumePosition>> GetContextPositions(int contextId);

        /// <summary>Gets the positions along the beam of a context within a gate, one per leg.</summary>
        IEnumerable<IPositionAccessor<VolumePosition>> GetContextGatePositions(int contextId, int gateId);

        /// <summary>Gets the context whose beam is the closest to a position.</summary>
        int GetClosestContext(VolumePosition position);
    }
}
