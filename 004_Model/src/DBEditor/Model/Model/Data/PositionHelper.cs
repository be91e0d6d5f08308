/*
 * Clears a group of clearable data items together by forwarding ClearData to each member in list
 * order.
 */
using System.Collections.Generic;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using UltrasoundFoundation.Data;

namespace Minoza.Model.Data
{
    internal class ClearableDataComposite : List<IClearableData>, IClearableData
    {
        public void ClearData()
        {
            foreach (IClearableData value in this)
            {
                value.ClearData();
            }
        }
    }
}
