// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System;
using System.Threading;

namespace Minoza.Foundation.Threading
{
    /// <summary>
    /// A callback run on the synchronization context of the thread that created it (the UI thread, for one created
    /// there): from another thread it is posted to that context; where there is none, it runs at once.
    /// </summary>
    public class SynchronizationCallback
    {
        private readonly SendOrPostCallback _callback;
        private readonly SynchronizationContext _context;

        /// <summary>Creates the callback on the current synchronization context.</summary>
        public SynchronizationCallback(SendOrPostCallback callback)
        {
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            _context = SynchronizationContext.Current;
        }

        /// <summary>Runs the callback with <paramref name="state"/>, on the creating thread's context.</summary>
        public void Invoke(object state)
        {
            if (_context == null || _context == SynchronizationContext.Current)
            {
                _callback(state);
                return;
            }

            _context.Post(_callback, state);
        }
    }
}
