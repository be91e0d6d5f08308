// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// Lower and upper limits read from delegates each time they are needed.
    /// </summary>
    public class FullBoundaryDelegated<T> : Boundary<T>
    {
        private readonly Func<T> _minimumGetter;
        private readonly Func<T> _maximumGetter;

        /// <summary>
        /// Creates the limits; a missing delegate leaves that side to the limit of the type.
        /// </summary>
        public FullBoundaryDelegated(Func<T> minimumGetter, Func<T> maximumGetter)
        {
            _minimumGetter = minimumGetter;
            _maximumGetter = maximumGetter;
        }

        /// <summary>
        /// The lower limit read from its delegate; it cannot be set here.
        /// </summary>
        public override T Minimum
        {
            get { return _minimumGetter == null ? NumericOperations<T>.MinValue : _minimumGetter(); }
            set { throw new NotSupportedException("A delegated boundary is changed where its delegates read it."); }
        }

        /// <summary>
        /// The upper limit read from its delegate; it cannot be set here.
        /// </summary>
        public override T Maximum
        {
            get { return _maximumGetter == null ? NumericOperations<T>.MaxValue : _maximumGetter(); }
            set { throw new NotSupportedException("A delegated boundary is changed where its delegates read it."); }
        }
    }
}
