/*
 * Takes the group ids for a merged axis and whether the current group is included.
 */
using System.Collections.Generic;

namespace Minoza.Model
{
    internal interface IMergedAxisUpdater
    {
        void SetGroupIds(IEnumerable<uint> ids, bool includeCurrentGroup);
    }
}
