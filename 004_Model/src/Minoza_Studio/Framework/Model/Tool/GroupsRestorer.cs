using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Captures each group's C-scan data sources at construction and writes them back on Restore.
    /// Entries are keyed by group ID and source index.
    /// </summary>
    class GroupsRestorer:IStateRestorer
    {
        private Dictionary<Tuple<uint, int>, CScanDataSource> _cscanDataSourcesPerGroupId;
        private IGroups _groups;

        #region V5 Implementation

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupsRestorer" /> class.
        /// </summary>
        /// <remarks>
        /// Retrieve all <see cref="CScanDataSource"/> currently available in imaging parameters
        /// from the multigroup.
        /// </remarks>
        public GroupsRestorer(IGroups groups)
        {
            _cscanDataSourcesPerGroupId=new Dictionary<Tuple<uint, int>, CScanDataSource>();
            _groups = groups;
            SaveGroupsCScanDataSources(groups);
        }

        public void Restore()
        {
            RestoreGroupsCScanDataSources();
        }

        #endregion 

        private void SaveGroupsCScanDataSources(IGroups groups)
        {
            foreach (var group in groups)
            {
                for (int i = 0; i < group.CScanDataSources.Count; i++)
                {
                    // Add throws ArgumentException if two groups share the same ID.
                    _cscanDataSourcesPerGroupId.Add(new Tuple<uint, int>(group.ID, i), group.CScanDataSources[i].Value);
                }
            }
        }

        private void RestoreGroupsCScanDataSources()
        {
            // Set again the CScan data source for each Group to its saved value
            foreach (var group in _groups)
            {
                for (int i = 0; i < group.CScanDataSources.Count; i++)
                {
                    // The indexer throws KeyNotFoundException for any group or source index that
                    // did not exist when this restorer was constructed.
                    group.CScanDataSources[i].Value=_cscanDataSourcesPerGroupId[new Tuple<uint, int>(group.ID, i)];
                }
                
            }
        }
    }
}
