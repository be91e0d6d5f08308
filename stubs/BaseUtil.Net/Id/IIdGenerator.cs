// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Id
{
    /// <summary>
    /// Gives identifiers one after the other.
    /// </summary>
    public interface IIdGenerator<T>
    {
        /// <summary>
        /// The next identifier.
        /// </summary>
        T GetNext();

        /// <summary>
        /// Starts again from the first identifier.
        /// </summary>
        void Reset();
    }
}
