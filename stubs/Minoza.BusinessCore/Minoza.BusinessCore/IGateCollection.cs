// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Collections;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The gates of a group by identifier.
    /// </summary>
    public interface IGateCollection : IObservableReadOnlyDictionary<uint, IGate>
    {
        /// <summary>Raised when gates are added or removed.</summary>
        event EventHandler GatesChanged;
    }
}
