using System;

namespace Minoza.Model.Playback
{
    /// <summary>
    /// Tells which playback was done.
    /// </summary>
    public class PlaybackTrackerEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the playback done.
        /// </summary>
        public PlaybackType PlaybackType { get; set; }
    }
}
