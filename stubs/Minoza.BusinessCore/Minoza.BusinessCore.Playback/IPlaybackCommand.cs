// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.Playback
{
    /// <summary>
    /// A replay that runs in the background.
    /// </summary>
    public interface IPlaybackCommand : IDisposable
    {
        /// <summary>
        /// Waits until the replay ends.
        /// </summary>
        void Wait();
    }
}
