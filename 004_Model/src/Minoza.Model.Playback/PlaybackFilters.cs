using System.Collections.Generic;
using Minoza.BusinessCore.Playback;

namespace Minoza.Model.Playback
{
    /// <summary>
    /// Which data a playback replays, by kind of data and group; everything is replayed at first.
    /// </summary>
    public sealed class PlaybackFilters : IPlaybackFilters
    {
        private readonly GroupFilter _aScanPlaybackFilter = new GroupFilter();
        private readonly GroupFilter _bScanPlaybackFilter = new GroupFilter();
        private readonly GroupFilter _cScanPlaybackFilter = new GroupFilter();
        private readonly GroupFilter _readingsPlaybackFilter = new GroupFilter();
        private readonly GroupFilter _minimumThicknessReadingsPlaybackFilter = new GroupFilter();
        private readonly GroupFilter _tfmTopSidePlaybackFilter = new GroupFilter();

        /// <summary>
        /// Gets the filter of the A-scans.
        /// </summary>
        public IPlaybackFilter AScanPlaybackFilter => _aScanPlaybackFilter;

        /// <summary>
        /// Gets the filter of the B-scans.
        /// </summary>
        public IPlaybackFilter BscanPlaybackFilter => _bScanPlaybackFilter;

        /// <summary>
        /// Gets the filter of the C-scans.
        /// </summary>
        public IPlaybackFilter CscanPlaybackFilter => _cScanPlaybackFilter;

        /// <summary>
        /// Gets the filter of the readings.
        /// </summary>
        public IPlaybackFilter ReadingsPlaybackFilter => _readingsPlaybackFilter;

        /// <summary>
        /// Gets the filter of the minimum thickness readings.
        /// </summary>
        public IPlaybackFilter MinimumThicknessReadingsPlaybackFilter => _minimumThicknessReadingsPlaybackFilter;

        /// <summary>
        /// Gets the filter of the total focusing method top and side views.
        /// </summary>
        public IPlaybackFilter TFMTopSidePlaybackFilter => _tfmTopSidePlaybackFilter;

        /// <summary>
        /// Replays all the data for all the groups.
        /// </summary>
        public void EnableForAllGroups()
        {
            foreach (GroupFilter filter in AllFilters())
            {
                filter.EnableForAllGroups();
            }
        }

        /// <summary>
        /// Replays no data.
        /// </summary>
        public void DisableForAllGroups()
        {
            foreach (GroupFilter filter in AllFilters())
            {
                filter.DisableForAllGroups();
            }
        }

        /// <summary>
        /// Replays only the total focusing method snapshot views (their top and side views, for all the groups).
        /// </summary>
        public void EnableTfmSnapshotViewsOnly()
        {
            DisableForAllGroups();
            _tfmTopSidePlaybackFilter.EnableForAllGroups();
        }

        private IEnumerable<GroupFilter> AllFilters()
        {
            yield return _aScanPlaybackFilter;
            yield return _bScanPlaybackFilter;
            yield return _cScanPlaybackFilter;
            yield return _readingsPlaybackFilter;
            yield return _minimumThicknessReadingsPlaybackFilter;
            yield return _tfmTopSidePlaybackFilter;
        }

        /// <summary>
        /// The groups a kind of data is replayed for: all of them, or those enabled one by one.
        /// </summary>
        private sealed class GroupFilter : IPlaybackFilter
        {
            private readonly HashSet<int> _groupIds = new HashSet<int>();
            private bool _allGroups = true;

            public void EnableForGroupId(int groupId)
            {
                if (!_allGroups)
                {
                    _groupIds.Add(groupId);
                }
            }

            public void EnableForAllGroups()
            {
                _allGroups = true;
                _groupIds.Clear();
            }

            public void DisableForAllGroups()
            {
                _allGroups = false;
                _groupIds.Clear();
            }
        }
    }
}
