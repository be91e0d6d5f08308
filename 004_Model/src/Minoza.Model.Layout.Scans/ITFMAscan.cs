using Minoza.Model.Layout.Data;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// The A-scan of a total focusing method column.
    /// </summary>
    internal interface ITFMAscan : IPolylineScan, IConfigurableScan
    {
        /// <summary>
        /// Gets the grid of the A-scan.
        /// </summary>
        IGrid Grid { get; }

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
