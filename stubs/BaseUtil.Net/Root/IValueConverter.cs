// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net
{
    /// <summary>
    /// Converts values of <typeparamref name="T"/> into other values of the same type and back, and tells when the
    /// conversion changes.
    /// </summary>
    public interface IValueConverter<T> : IConverter<T, T>
    {
        /// <summary>
        /// Raised when the conversion changes.
        /// </summary>
        event EventHandler Changed;
    }
}
