// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Disposable
{
    /// <summary>
    /// Runs an action when disposed, the first time only.
    /// </summary>
    public class DelegatedDisposer : IDisposable
    {
        private Action _dispose;

        /// <summary>
        /// Creates the disposer of <paramref name="dispose"/>.
        /// </summary>
        public DelegatedDisposer(Action dispose)
        {
            _dispose = dispose;
        }

        /// <summary>
        /// Runs the action, the first time only.
        /// </summary>
        public void Dispose()
        {
            var dispose = _dispose;
            _dispose = null;
            dispose?.Invoke();
        }
    }
}
