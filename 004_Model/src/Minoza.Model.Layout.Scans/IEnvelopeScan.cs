using BaseUtil.Net.Collections;
using Minoza.Model.Layout.Data;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// The envelope of the A-scans of a formation.
    /// </summary>
    public interface IEnvelopeScan : IPolylineScan
    {
        /// <summary>
        /// Gets the angular sectors drawn over the envelope.
        /// </summary>
        IObservableReadOnlyList<IEnvelopeOverlay> EnvelopeOverlays { get; }

        /// <summary>
        /// Subscribes a handler to the cycles.
        /// </summary>
        /// <param name="cycleHandler">The handler.</param>
        void SubscribeCycleHandler(TwoDimensionalCycleHandler cycleHandler);

        /// <summary>
        /// Unsubscribes a handler from the cycles.
        /// </summary>
        /// <param name="cycleHandler">The handler.</param>
        void UnsubscribeCycleHandler(TwoDimensionalCycleHandler cycleHandler);
    }
}
