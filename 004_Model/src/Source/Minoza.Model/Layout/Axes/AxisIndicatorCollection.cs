/*
 * Observable list that owns its axis indicators, so clearing or disposing the list disposes each
 * indicator.
 */
using BaseUtil.Net.Collections;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Axes
{
    internal sealed class AxisIndicatorCollection : LocalObservableList<IInternalAxisIndicator>
    {
        protected override void ClearItems()
        {
            // Indicators are disposed while they are still in the list, because once
            // base.ClearItems runs they can no longer be enumerated.
            DisposeIndicators();
            base.ClearItems();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeIndicators();
            }

            base.Dispose(disposing);
        }

        private void DisposeIndicators()
        {
            foreach (IInternalAxisIndicator indicator in this)
            {
                indicator.Dispose();
            }
        }
    }
}
