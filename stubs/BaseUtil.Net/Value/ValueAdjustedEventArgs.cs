// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// Tells that a value asked for was changed to fit (bounds, resolution, available choices).
    /// </summary>
    public class ValueAdjustedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Creates the arguments.
        /// </summary>
        public ValueAdjustedEventArgs(T requestedValue, T adjustedValue)
        {
            RequestedValue = requestedValue;
            AdjustedValue = adjustedValue;
        }

        /// <summary>
        /// The value asked for.
        /// </summary>
        public T RequestedValue { get; }

        /// <summary>
        /// The value kept.
        /// </summary>
        public T AdjustedValue { get; }
    }
}
