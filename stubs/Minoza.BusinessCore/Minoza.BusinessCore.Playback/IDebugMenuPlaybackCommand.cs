// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Playback
{
    /// <summary>
    /// The playback commands of the debug menu.
    /// </summary>
    public interface IDebugMenuPlaybackCommand
    {
        /// <summary>
        /// Replays all the recorded data, whatever the state.
        /// </summary>
        void ForcePlayAll();

        /// <summary>
        /// Replays the recorded data at the data cursors, whatever the state.
        /// </summary>
        void ForcePlayAt();
    }
}
