namespace Minoza.Model.Playback
{
    /// <summary>
    /// Handles the notice of a playback done.
    /// </summary>
    public delegate void PlaybackTrackerEventHandler(PlaybackTrackerEventArgs e);
}
