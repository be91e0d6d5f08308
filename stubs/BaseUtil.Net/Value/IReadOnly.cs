// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Value
{
    /// <summary>
    /// Marks the items that carry a read-only state of their own (an item of a limited choice); what that state is
    /// and how it is exposed stays with the item.
    /// </summary>
    public interface IReadOnly
    {
    }
}
