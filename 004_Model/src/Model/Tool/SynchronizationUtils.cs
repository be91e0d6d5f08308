using System.Threading;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Scans;

namespace Minoza.Model.Tool
{
    public static class SynchronizationUtils
    {
        /// <summary>
        ///     Wait for a single Ascan acquisition.
        ///     This function assumes the model and the UT channel are properly initialized.
        /// </summary>
        public static bool WaitForOneAscan(IUltrasoundController model, int timeoutInMilliseconds = 2000)
        {
            IAscan ascan = model.DisplaySettings.Layout.Selected.Value.GetScansOfType<IAscan>()[0];

            // Manual reset keeps the handle signalled even if a cycle arrives before WaitOne is
            // called. A timeout returns false, and the handler is detached on both outcomes.
            var waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

            var testHelper = new AscanCycleHandler(cycle => waitHandle.Set());
            ascan.SubscribeCycleHandler(testHelper);
            bool completed = waitHandle.WaitOne(timeoutInMilliseconds);
            ascan.UnsubscribeCycleHandler(testHelper);

            return completed;
        }
    }
}
