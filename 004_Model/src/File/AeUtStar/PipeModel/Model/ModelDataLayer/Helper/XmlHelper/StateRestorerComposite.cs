/*
 * A list of restorers that acts as one restorer: Restore calls each entry in list order and skips
 * null entries.
 */
using System.Collections.Generic;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Tool
{
    internal class StateRestorerComposite : List<IStateRestorer>, IStateRestorer
    {

        #region IStateRestorer Support
        public void Restore()
        {
            foreach (var stateRestorer in this)
            {
                stateRestorer?.Restore();
            }
        }
        #endregion
    }
}
