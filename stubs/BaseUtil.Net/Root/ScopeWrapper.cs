// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net
{
    /// <summary>
    /// Runs an action when created and another when disposed (once), for use in a <c>using</c> block.
    /// </summary>
    public class ScopeWrapper : IDisposable
    {
        private Action _exitLogic;

        /// <summary>
        /// Runs <paramref name="enterLogic"/> now; <paramref name="exitLogic"/> runs on <see cref="Dispose"/>.
        /// </summary>
        public ScopeWrapper(Action enterLogic, Action exitLogic)
        {
            _exitLogic = exitLogic;
            enterLogic?.Invoke();
        }

        /// <summary>
        /// A scope that does nothing.
        /// </summary>
        public static ScopeWrapper Empty => new ScopeWrapper(null, null);

        /// <summary>
        /// Runs the exit action, the first time only.
        /// </summary>
        public void Dispose()
        {
            var exitLogic = _exitLogic;
            _exitLogic = null;
            exitLogic?.Invoke();
        }
    }
}
