// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Value
{
    /// <summary>
    /// A value as the engine hands it out: observable, bounded and on a resolution.
    /// </summary>
    public interface IValue<T> : IBoundedValue<T>
    {
    }
}
