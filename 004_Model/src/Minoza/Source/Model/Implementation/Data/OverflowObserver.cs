using Minoza.BusinessCore.Pipeline;
using Minoza.DataComponent;
using Minoza.Foundation.Threading;

namespace Minoza.Model.Data
{
    /// <summary>
    /// This class observes and exposes the Data Overflow status
    /// </summary>
    internal class OverflowObserver : IClearableData
    {
        private readonly object _lock;
        private readonly SynchronizationCallback _synchroContext;

        /// <summary>
        /// Notifier of the overflow evolution
        /// </summary>
        internal event DataOverflowEventHandler OverflowStatusChanged;

        internal OverflowObserver()
        {
            _lock = new object();
            // Pipeline overflow notifications pass through this callback before
            // OverflowStatusChanged fires. Clear notifications are raised directly on the caller's
            // thread under _lock.
            _synchroContext = new SynchronizationCallback(SynchronizedUpdateStatus);
        }

        /// <summary>
        /// Observe the global pipeline
        /// </summary>
        /// <param name="dataPipeline">pipeline link</param>
        internal void Observe(IDataPipeline dataPipeline)
        {
            dataPipeline.DataOverflowed += DataLayerOverflowed;
        }

        /// <summary>
        /// Unregister from a data pipeline
        /// </summary>
        /// <param name="dataPipeline">Data pipeline to unregister from</param>
        internal void StopObserving(IDataPipeline dataPipeline)
        {
            dataPipeline.DataOverflowed -= DataLayerOverflowed;
        }

        internal void ClearOverflowStatus(string source)
        {
            lock (_lock)
            {
                OverflowStatusChanged?.Invoke(OverflowStatus.Restarted, source);
            }
        }

        public void ClearData()
        {
            // Clearing data reports Restarted, which resets the overflow status for subscribers.
            ClearOverflowStatus(nameof(OverflowObserver));
        }

        internal void RaiseOverflowStatusChanged(OverflowStatus status, string source)
        {
            _synchroContext.Invoke(status);
        }

        /// <summary>
        /// The pipeline's source is not forwarded. Subscribers always see this class's name as the
        /// source.
        /// </summary>
        private void DataLayerOverflowed(OverflowStatus status, string source)
        {
            _synchroContext.Invoke(status);
        }

        private void SynchronizedUpdateStatus(object state)
        {
            var status = (OverflowStatus)state;
            OverflowStatusChanged?.Invoke(status, nameof(OverflowObserver));
        }
    }
}
