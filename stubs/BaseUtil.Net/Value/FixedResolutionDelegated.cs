// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// A step read from a delegate each time it is needed, and written through another when one is given.
    /// </summary>
    public class FixedResolutionDelegated<T> : Resolution<T>
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;

        /// <summary>
        /// Creates the step.
        /// </summary>
        public FixedResolutionDelegated(Func<T> getter, Action<T> setter = null)
        {
            _getter = getter ?? throw new ArgumentNullException(nameof(getter));
            _setter = setter;
        }

        /// <summary>
        /// The step read from its delegate; setting it goes through the setter delegate, if any.
        /// </summary>
        public override T Value
        {
            get
            {
                return _getter();
            }
            set
            {
                if (_setter == null)
                {
                    throw new NotSupportedException("This delegated resolution has no setter.");
                }

                _setter(value);
                RaiseResolutionChanged();
            }
        }
    }
}
