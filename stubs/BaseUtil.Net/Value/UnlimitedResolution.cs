// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// No step: any value is allowed.
    /// </summary>
    public class UnlimitedResolution<T> : Resolution<T>
    {
        /// <summary>
        /// 0; it cannot be changed.
        /// </summary>
        public override T Value
        {
            get { return default(T); }
            set { throw new NotSupportedException("An unlimited resolution has no step to change."); }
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
