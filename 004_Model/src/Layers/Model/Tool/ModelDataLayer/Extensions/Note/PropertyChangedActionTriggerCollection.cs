/*
 * A list of property-change triggers that can be disposed as a group, with or without emptying the
 * list.
 */
using System.Collections.Generic;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Tool
{
    internal class PropertyChangedActionTriggerCollection : List<PropertyChangeActionTrigger>
    {
        public void StopAllListening()
        {
            foreach (var propertyChangeActionTrigger in this)
            {
                propertyChangeActionTrigger.Dispose();
            }
        }


        public void ClearAndStopAllListening()
        {
            // StopAllListening leaves the disposed triggers in place, so Clear runs after it and a
            // later call will not dispose them a second time.
            StopAllListening();
            Clear();
        }
    }
}
