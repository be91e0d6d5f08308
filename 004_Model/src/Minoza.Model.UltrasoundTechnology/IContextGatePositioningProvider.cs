using System;
using System.Collections.Generic;
using Minoza.Model.Layout;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Positions of the gates of the contexts of a formation.
    /// </summary>
    public interface IContextGatePositioningProvider
    {
        /// <summary>
        /// Occurs when formation changed.
        /// </summary>
        event EventHandler FormationChanged;

        /// <summary>
        /// Gets context gate positions.
        /// </summary>
        IReadOnlyList<TwoDimensionalSegment> GetContextGatePositions(int contextId, int gateId);
    }
}
