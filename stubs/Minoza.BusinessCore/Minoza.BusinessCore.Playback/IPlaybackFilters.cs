// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Playback
{
    /// <summary>
    /// Which data a playback replays, by kind of data and group.
    /// </summary>
    public interface IPlaybackFilters
    {
        /// <summary>Gets the filter of the A-scans.</summary>
        IPlaybackFilter AScanPlaybackFilter { get; }

        /// <summary>Gets the filter of the B-scans.</summary>
        IPlaybackFilter BscanPlaybackFilter { get; }

        /// <summary>Gets the filter of the C-scans.</summary>
        IPlaybackFilter CscanPlaybackFilter { get; }

        /// <summary>Gets the filter of the readings.</summary>
        IPlaybackFilter ReadingsPlaybackFilter { get; }

        /// <summary>Gets the filter of the minimum thickness readings.</summary>
        IPlaybackFilter MinimumThicknessReadingsPlaybackFilter { get; }

        /// <summary>Gets the filter of the total focusing method top and side views.</summary>
        IPlaybackFilter TFMTopSidePlaybackFilter { get; }

        /// <summary>
        /// Replays all the data for all the groups.
        /// </summary>
        void EnableForAllGroups();

        /// <summary>
        /// Replays no data.
        /// </summary>
        void DisableForAllGroups();

        /// <summary>
        /// Replays only the total focusing method snapshot views.
        /// </summary>
        void EnableTfmSnapshotViewsOnly();
    }
}
