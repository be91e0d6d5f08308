using Minoza.Model.Playback;

namespace Minoza.Model
{
    /// <summary>
    /// The model's events the application listens to.
    /// </summary>
    public interface IEvents
    {
        /// <summary>
        /// Raised at each playback, with its type.
        /// </summary>
        event PlaybackTrackerEventHandler PlayBackTracker;

        /// <summary>
        /// Raised when the engine adjusted parameters.
        /// </summary>
        event BusinessParameterAdjustedHandler BusinessParameterAdjusted;

        /// <summary>
        /// Raised when the engine found invalid TFM delays.
        /// </summary>
        event InvalidTfmDelaysHandler InvalidTfmDelays;
    }
}
