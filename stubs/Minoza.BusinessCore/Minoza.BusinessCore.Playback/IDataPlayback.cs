// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.Playback
{
    /// <summary>
    /// Replays the recorded data of the data area through the pipeline.
    /// </summary>
    public interface IDataPlayback : IDisposable
    {
        /// <summary>
        /// Gets the scan offset of the last recorded cycle.
        /// </summary>
        /// <returns>The offset, in inches.</returns>
        double GetScanOffsetOfLastCycle();

        /// <summary>
        /// Replays all the recorded data.
        /// </summary>
        /// <returns>The running replay.</returns>
        IPlaybackCommand ReplayAll();

        /// <summary>
        /// Replays the recorded data of a group in a box of the surface.
        /// </summary>
        /// <param name="scanStart">The start of the box on the scan axis.</param>
        /// <param name="scanEnd">The end of the box on the scan axis.</param>
        /// <param name="indexStart">The start of the box on the index axis.</param>
        /// <param name="indexEnd">The end of the box on the index axis.</param>
        /// <param name="groupId">The group.</param>
        /// <returns>The running replay.</returns>
        IPlaybackCommand ReplayBoxForCurrentGroup(double scanStart, double scanEnd, double indexStart, double indexEnd, uint groupId);

        /// <summary>
        /// Replays the recorded data at a position of the surface.
        /// </summary>
        /// <param name="scan">The position on the scan axis.</param>
        /// <param name="index">The position on the index axis.</param>
        /// <param name="noDataReporter">Is told of the groups with no data at the position.</param>
        void ReplayAtPosition(double scan, double index, INoDataReporter noDataReporter);
    }
}
