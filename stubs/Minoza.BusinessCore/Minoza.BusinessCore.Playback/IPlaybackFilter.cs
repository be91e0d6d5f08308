// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Playback
{
    /// <summary>
    /// Which groups a kind of data is replayed for.
    /// </summary>
    public interface IPlaybackFilter
    {
        /// <summary>
        /// Replays the data for a group.
        /// </summary>
        /// <param name="groupId">The group.</param>
        void EnableForGroupId(int groupId);

        /// <summary>
        /// Replays the data for all the groups.
        /// </summary>
        void EnableForAllGroups();

        /// <summary>
        /// Replays the data for no group.
        /// </summary>
        void DisableForAllGroups();
    }
}
