using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// The end view of a total focusing method volume.
    /// </summary>
    internal interface ITotalFocusingMethodEndScan : ISurfaceScan, IConfigurableScan
    {
        /// <summary>
        /// Gets the cursor of the column shown.
        /// </summary>
        ITwoDimensionalCursor ColumnDataCursor { get; }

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
        /// Gets the lines of the columns.
        /// </summary>
        IObservableReadOnlyList<ILineIndicator> Columns { get; }

        /// <summary>
        /// Gets whether the scan uses the legacy data pipeline.
        /// </summary>
        bool UseLegacyPipeline { get; }

        /// <summary>
        /// Subscribes a handler to the cycles.
        /// </summary>
        /// <param name="cycleHandler">The handler.</param>
        void SubscribeCycleHandler(TwoDimensionalCycleWithPaletteHandler cycleHandler);

        /// <summary>
        /// Unsubscribes a handler from the cycles.
        /// </summary>
        /// <param name="cycleHandler">The handler.</param>
        void UnsubscribeCycleHandler(TwoDimensionalCycleWithPaletteHandler cycleHandler);
    }
}
