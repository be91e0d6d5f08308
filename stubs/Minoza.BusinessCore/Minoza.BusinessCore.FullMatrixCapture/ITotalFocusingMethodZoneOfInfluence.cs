// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Data;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// The zone of influence of a total focusing method group: the sensitivity of the probe over a grid of positions.
    /// </summary>
    public interface ITotalFocusingMethodZoneOfInfluence
    {
        /// <summary>
        /// Raised when the zone is computed again.
        /// </summary>
        event Action ZoneOfInfluenceChanged;

        /// <summary>
        /// Positions of the grid (metres), by row and column.
        /// </summary>
        VolumePosition[,] Positions { get; }

        /// <summary>
        /// Amplitude at each position of the grid, by row and column.
        /// </summary>
        double[,] Amplitudes { get; }

        /// <summary>
        /// Range of the amplitudes.
        /// </summary>
        IReadOnlyAxis AmplitudeAxis { get; }

        /// <summary>
        /// Mean amplitude over the grid.
        /// </summary>
        double SensitivityIndex { get; }

        /// <summary>
        /// Whether the view of the zone must be drawn again.
        /// </summary>
        bool NeedToRefresh { get; set; }
    }
}
