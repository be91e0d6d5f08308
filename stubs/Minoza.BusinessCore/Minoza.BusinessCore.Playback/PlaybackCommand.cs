// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Playback
{
    /// <summary>
    /// A replay of the stand-in: it runs to its end when created, so waiting returns at once.
    /// </summary>
    public sealed class PlaybackCommand : IPlaybackCommand
    {
        /// <inheritdoc />
        public void Wait()
        {
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }
    }
}
