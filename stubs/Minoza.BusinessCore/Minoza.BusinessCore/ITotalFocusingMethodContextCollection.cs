// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Collections;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The contexts (columns) of a total focusing method group by identifier.
    /// </summary>
    public interface ITotalFocusingMethodContextCollection : IObservableReadOnlyDictionary<uint, ITotalFocusingMethodContext>
    {
    }
}
