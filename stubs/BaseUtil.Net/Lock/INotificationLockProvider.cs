// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Lock
{
    /// <summary>
    /// Gives the application-wide notification locks.
    /// </summary>
    public interface INotificationLockProvider
    {
        /// <summary>
        /// The lock that property change notifications go through.
        /// </summary>
        INotificationLock PropertyChangedLock { get; }
    }
}
