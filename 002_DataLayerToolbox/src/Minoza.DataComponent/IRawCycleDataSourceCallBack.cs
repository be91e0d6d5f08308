using System;
using Minoza.DataComponent.RawData;

namespace Minoza.DataComponent
{
    /// <summary>
    /// Receives the cycles a data source plays.
    /// </summary>
    public interface IRawCycleDataSourceCallBack
    {
        /// <summary>One cycle and where it stands.</summary>
        void Push(IRawCycleData rawCycle, PushParameter parameters);

        /// <summary>The playback ended.</summary>
        void PlaybackFinished();

        /// <summary>The playback failed.</summary>
        void Error(Exception exception);
    }
}
