using System;

namespace Minoza.Model.Tool.Timer
{
    /// <summary>
    /// Custom timer factory using <see cref="System.Windows.Threading.DispatcherTimer"/> instances
    /// </summary>
    internal sealed class DispatcherTimerFactory : IDispatcherTimerFactory
    {
        public IDispatcherTimer CreateNew(TimeSpan interval)
        {
            // Each call returns a new, stopped timer on the calling thread's Dispatcher.
            return new DispatcherTimerAdapter(interval);
        }
    }
}
