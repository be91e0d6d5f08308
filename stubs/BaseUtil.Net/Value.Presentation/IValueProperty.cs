// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A presented value that can be read and set.
    /// </summary>
    public interface IValueProperty<T> : IReadOnlyValueProperty<T>, IDisposable
    {
        /// <summary>
        /// The value; setting it when read-only fails.
        /// </summary>
        new T Value { get; set; }
    }
}
