// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// Reads and writes the raw value behind an observable value.
    /// </summary>
    public interface IValueAccessor<T> : IDisposable
    {
        /// <summary>
        /// The value read or written.
        /// </summary>
        T Value { get; set; }
    }
}
