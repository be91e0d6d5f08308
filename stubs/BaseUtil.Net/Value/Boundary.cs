// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// The limits a bounded value is kept within.
    /// </summary>
    public abstract class Boundary<T> : IDisposable
    {
        /// <summary>
        /// Raised when a limit changed.
        /// </summary>
        internal event EventHandler Changed;

        /// <summary>
        /// The smallest allowed value; not every boundary can be changed.
        /// </summary>
        public abstract T Minimum { get; set; }

        /// <summary>
        /// The largest allowed value; not every boundary can be changed.
        /// </summary>
        public abstract T Maximum { get; set; }

        /// <summary>
        /// The value brought within [<see cref="Minimum"/>, <see cref="Maximum"/>].
        /// </summary>
        public virtual T Adjust(T value)
        {
            return NumericOperations<T>.Clamp(value, Minimum, Maximum);
        }

        /// <summary>
        /// Drops the listeners.
        /// </summary>
        public void Dispose()
        {
            Changed = null;
        }

        /// <summary>
        /// Tells the bounded values using this boundary that the minimum changed (for limits read from elsewhere).
        /// </summary>
        public void RaiseMinimumChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tells the bounded values using this boundary that the maximum changed (for limits read from elsewhere).
        /// </summary>
        public void RaiseMaximumChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
