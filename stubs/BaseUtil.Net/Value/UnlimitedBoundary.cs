// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// No limits but those of the type itself.
    /// </summary>
    public class UnlimitedBoundary<T> : Boundary<T>
    {
        /// <summary>
        /// The smallest value of the type; it cannot be changed.
        /// </summary>
        public override T Minimum
        {
            get { return NumericOperations<T>.MinValue; }
            set { throw new NotSupportedException("An unlimited boundary has no limit to change."); }
        }

        /// <summary>
        /// The largest value of the type; it cannot be changed.
        /// </summary>
        public override T Maximum
        {
            get { return NumericOperations<T>.MaxValue; }
            set { throw new NotSupportedException("An unlimited boundary has no limit to change."); }
        }

        /// <summary>
        /// The value unchanged.
        /// </summary>
        public override T Adjust(T value)
        {
            return value;
        }
    }
}
