using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// A total focusing method scan that scrolls along the scan axis.
    /// </summary>
    internal interface ITotalFocusingMethodScrollingScan : ISurfaceScan, IConfigurableScan
    {
        /// <summary>
        /// Gets how the volume is projected.
        /// </summary>
        TotalFocusingMethodProjectionType ProjectionType { get; }

        /// <summary>
        /// Gets the data cursor.
        /// </summary>
        ITwoDimensionalCursor DataCursor { get; }

        /// <summary>
        /// Gets the weld drawn over the scan.
        /// </summary>
        IWeldOverlay WeldOverlay { get; }

        /// <summary>
        /// Gets whether the weld is shown.
        /// </summary>
        IValueProperty<bool> IsWeldOverlayVisible { get; }

        /// <summary>
        /// Gets whether the center line of the weld is shown.
        /// </summary>
        IValueProperty<bool> IsCenterLineVisible { get; }

        /// <summary>
        /// Gets whether the scan shows analysis data.
        /// </summary>
        bool InAnalysisState { get; }

        /// <summary>
        /// Sets the size of the data buffer.
        /// </summary>
        /// <param name="columnBufferSize">The number of columns.</param>
        /// <param name="rowBufferSize">The number of rows.</param>
        void UpdateBufferSize(int columnBufferSize, int rowBufferSize);

        /// <summary>
        /// Subscribes a handler to the data buffer changes.
        /// </summary>
        /// <param name="cycleHandler">The handler.</param>
        void SubscribeCycleHandler(TwoDimensionalCycleWithPaletteAndStatusHandler cycleHandler);

        /// <summary>
        /// Unsubscribes a handler from the data buffer changes.
        /// </summary>
        /// <param name="cycleHandler">The handler.</param>
        void UnsubscribeCycleHandler(TwoDimensionalCycleWithPaletteAndStatusHandler cycleHandler);
    }
}
