// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.Collections.Generic;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// Picks the new value of a choice whose value is no longer among the available values; returns false to leave
    /// the choice to its default (the first available value).
    /// </summary>
    public delegate bool ChoiceFallBackHandler<T>(T previousChoice, IEnumerable<T> availableChoices, out T newChoice);
}
