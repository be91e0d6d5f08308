// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// An accessor that reads and writes through delegates.
    /// </summary>
    public class DelegatedValueAccessor<T> : IValueAccessor<T>
    {
        private Func<T> _getter;
        private Action<T> _setter;

        /// <summary>
        /// Creates the accessor; with no <paramref name="setter"/> the value cannot be written.
        /// </summary>
        public DelegatedValueAccessor(Func<T> getter, Action<T> setter = null)
        {
            _getter = getter ?? throw new ArgumentNullException(nameof(getter));
            _setter = setter;
        }

        /// <inheritdoc />
        public T Value
        {
            get
            {
                return _getter == null ? default(T) : _getter();
            }
            set
            {
                if (_setter == null)
                {
                    throw new NotSupportedException("This delegated value has no setter.");
                }

                _setter(value);
            }
        }

        /// <summary>
        /// Drops the delegates.
        /// </summary>
        public void Dispose()
        {
            _getter = null;
            _setter = null;
        }
    }
}
