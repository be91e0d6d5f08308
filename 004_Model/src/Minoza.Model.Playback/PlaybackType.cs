namespace Minoza.Model.Playback
{
    /// <summary>
    /// The playbacks: what a reading needs replayed, and what a playback replayed.
    /// </summary>
    public enum PlaybackType
    {
        /// <summary>
        /// Nothing is replayed.
        /// </summary>
        NoPlayback,

        /// <summary>
        /// Same as <see cref="NoPlayback"/>.
        /// </summary>
        OFF = NoPlayback,

        /// <summary>
        /// All the frames are replayed, with the cursors.
        /// </summary>
        AllFramesWithCursor,

        /// <summary>
        /// Same as <see cref="AllFramesWithCursor"/>.
        /// </summary>
        AlwaysPlayback = AllFramesWithCursor,

        /// <summary>
        /// Same as <see cref="AllFramesWithCursor"/>.
        /// </summary>
        PlayAll = AllFramesWithCursor,

        /// <summary>
        /// The frame at the data cursor is replayed.
        /// </summary>
        CurrentFrame,

        /// <summary>
        /// Same as <see cref="CurrentFrame"/>.
        /// </summary>
        PlaybackIfSupported = CurrentFrame,

        /// <summary>
        /// Same as <see cref="CurrentFrame"/>.
        /// </summary>
        PlayAt = CurrentFrame
    }
}
