// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Lock
{
    /// <summary>
    /// Defers notifications while it is locked and sends them, in order, when the last locked scope is released.
    /// </summary>
    public interface INotificationLock
    {
        /// <summary>
        /// Whether notifications given to this lock are deferred right now (by this lock or a parent lock).
        /// </summary>
        bool IsLocked { get; }

        /// <summary>
        /// Locks the notifications until the returned scope is disposed; scopes nest.
        /// </summary>
        IDisposable GetLockedScope();

        /// <summary>
        /// Sends a notification now, or queues it while the lock is locked. A queued notification whose
        /// <paramref name="key"/> (when not null) equals the key of one already queued is dropped.
        /// </summary>
        void Notify(object key, Action notification);
    }
}
