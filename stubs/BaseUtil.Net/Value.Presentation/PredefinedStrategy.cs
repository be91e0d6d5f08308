// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A fixed set of increments a numeric property offers in any unit that has no increments of its own.
    /// </summary>
    public class PredefinedStrategy<T>
    {
        /// <summary>
        /// Creates the strategy; the first increment is the default one.
        /// </summary>
        /// <param name="increments">The increments offered (at least one).</param>
        /// <param name="notificationLock">The lock of the property the strategy is for (kept for compatibility).</param>
        public PredefinedStrategy(IEnumerable<T> increments, INotificationLock notificationLock = null)
        {
            if (increments == null)
            {
                throw new ArgumentNullException(nameof(increments));
            }

            Increments = increments.ToList().AsReadOnly();
            if (Increments.Count == 0)
            {
                throw new ArgumentException("A predefined strategy needs at least one increment.", nameof(increments));
            }
        }

        /// <summary>
        /// The increments offered.
        /// </summary>
        public IReadOnlyList<T> Increments { get; }
    }
}
