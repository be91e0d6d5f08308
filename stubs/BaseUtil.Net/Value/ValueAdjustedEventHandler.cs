// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Value
{
    /// <summary>
    /// Handles <see cref="IObservableValue{T}.ValueAdjusted"/>.
    /// </summary>
    public delegate void ValueAdjustedEventHandler<T>(object sender, ValueAdjustedEventArgs<T> e);
}
