using System;
using System.Windows.Threading;

namespace Minoza.Model.Tool.Timer
{
    /// <summary>
    /// Custom class to wrap <see cref="DispatcherTimer"/> because its members are not virtual
    /// </summary>
    internal sealed class DispatcherTimerAdapter : DispatcherTimer, IDispatcherTimer
    {
        public DispatcherTimerAdapter(TimeSpan interval)
        {
            // The timer starts out stopped and must be started by the caller. DispatcherTimer
            // binds to the Dispatcher of the constructing thread, so Tick fires on that thread.
            Interval = interval;
        }

        /// <summary>
        /// Stops and starts the current dispatcher timer.
        /// </summary>
        public void Restart()
        {
            // Stop followed by Start restarts the interval countdown from zero, whether or not the
            // timer was running.
            Stop();
            Start();
        }

        event EventHandler IDispatcherTimer.Tick
        {
            // Forwards to the base event, so handlers added through either route receive the same
            // ticks.
            add => Tick += value;
            remove => Tick -= value;
        }

        /// <summary>
        /// Forwards to the base methods, which cannot be overridden.
        /// </summary>
        void IDispatcherTimer.Start()
        {
            Start();
        }

        void IDispatcherTimer.Stop()
        {
            Stop();
        }
    }
}
