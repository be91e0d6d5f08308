// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Value
{
    /// <summary>
    /// An accessor that keeps the value itself.
    /// </summary>
    public class LocalValueAccessor<T> : IValueAccessor<T>
    {
        /// <summary>
        /// Creates the accessor holding the default value of <typeparamref name="T"/>.
        /// </summary>
        public LocalValueAccessor()
        {
        }

        /// <summary>
        /// Creates the accessor holding <paramref name="value"/>.
        /// </summary>
        public LocalValueAccessor(T value)
        {
            Value = value;
        }

        /// <inheritdoc />
        public T Value { get; set; }

        /// <summary>
        /// Nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
