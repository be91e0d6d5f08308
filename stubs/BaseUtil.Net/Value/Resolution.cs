// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// The step a bounded value is kept on.
    /// </summary>
    public abstract class Resolution<T> : IDisposable
    {
        /// <summary>
        /// Raised when the step changed.
        /// </summary>
        internal event EventHandler Changed;

        /// <summary>
        /// The step (0 when any value is allowed); not every resolution can be changed.
        /// </summary>
        public abstract T Value { get; set; }

        /// <summary>
        /// The value put on the nearest multiple of <see cref="Value"/>.
        /// </summary>
        public virtual T Adjust(T value)
        {
            return NumericOperations<T>.RoundToStep(value, Value);
        }

        /// <summary>
        /// Drops the listeners.
        /// </summary>
        public void Dispose()
        {
            Changed = null;
        }

        /// <summary>
        /// Tells the bounded values using this resolution that the step changed (for steps read from elsewhere).
        /// </summary>
        public void RaiseResolutionChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
