// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A presented value that can be read.
    /// </summary>
    public interface IReadOnlyValueProperty<out T> : IReadOnlyPresenterProperty
    {
        /// <summary>
        /// The value.
        /// </summary>
        T Value { get; }
    }
}
