// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Collections;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The contexts (columns) of a total focusing method group by identifier.
    /// </summary>
    internal sealed class TotalFocusingMethodContextCollection : ObservableDictionary<uint, ITotalFocusingMethodContext>, ITotalFocusingMethodContextCollection
    {
    }
}
