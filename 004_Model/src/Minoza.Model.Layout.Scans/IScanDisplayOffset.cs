using System;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// The part of the scan axis a scan shows, as ratios of its width.
    /// </summary>
    public interface IScanDisplayOffset
    {
        /// <summary>
        /// Raised when the ratios change.
        /// </summary>
        event Action RatiosChanged;

        /// <summary>
        /// Gets the ratio where the shown part starts.
        /// </summary>
        float HorizontalStartRatio { get; }

        /// <summary>
        /// Gets the ratio where the shown part ends.
        /// </summary>
        float HorizontalEndRatio { get; }
    }
}
