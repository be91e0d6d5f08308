// Stand-in for Minoza.SetupHistoryConverter, the maker's converter of setups between the versions of their history,
// which can't be had.
using System;
using System.Collections.Generic;

namespace BusinessSetupHistory
{
    /// <summary>
    /// The versions of the business setup kept in the history.
    /// </summary>
    public static class Versions
    {
        /// <summary>
        /// Gets the converters from each version of the history to the next one, by the setup type they convert from.
        /// None: the latest version kept, 1.0R37, is the current one.
        /// </summary>
        public static IReadOnlyDictionary<Type, Func<object, object>> Converters { get; } = new Dictionary<Type, Func<object, object>>();
    }
}
