using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// The curves and the gates of an A-scan for one data cycle.
    /// </summary>
    public interface IAscanCycle : ITwoDimensionalCycle
    {
        /// <summary>
        /// Gets the gates by identifier.
        /// </summary>
        IReadOnlyDictionary<int, IGate> Gates { get; }

        /// <summary>
        /// Gets the offset of the gate I crossing as a ratio of the ultrasound axis, when the A-scan is synchronized on it.
        /// </summary>
        double? GateICrossingOffsetRatio { get; }
    }
}
