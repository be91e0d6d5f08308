using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// A B-scan: the A-scans of a beam along the scan axis.
    /// </summary>
    internal interface IBScan : ISurfaceScan, IConfigurableScan
    {
        /// <summary>
        /// Gets the lines of the legs.
        /// </summary>
        IObservableReadOnlyList<ILineIndicator> Legs { get; }

        /// <summary>
        /// Gets the index of the data source shown.
        /// </summary>
        int DataSourceIndex { get; }

        /// <summary>
        /// Gets the palette of the data shown.
        /// </summary>
        PaletteType PaletteType { get; }

        /// <summary>
        /// Gets the data cursor.
        /// </summary>
        ITwoDimensionalCursor DataCursor { get; }

        /// <summary>
        /// Gets the measure cursor of the hyperbola.
        /// </summary>
        ITwoDimensionalCursor MeasureHyperbolicCursor { get; }

        /// <summary>
        /// Gets the reference cursor of the hyperbola.
        /// </summary>
        ITwoDimensionalCursor ReferenceHyperbolicCursor { get; }

        /// <summary>
        /// Gets whether the legs are shown.
        /// </summary>
        IValueProperty<bool> AreLegsVisible { get; }

        /// <summary>
        /// Gets whether the enabled gates are shown.
        /// </summary>
        IValueProperty<bool> AreEnabledGatesVisible { get; }

        /// <summary>
        /// Gets the gates drawn on the scan.
        /// </summary>
        IObservableReadOnlyList<ITwoDimensionalGate> Gates { get; }

        /// <summary>
        /// Gets the rectification of the signal.
        /// </summary>
        IChoiceProperty<RectificationType> RectificationTypeChoiceProperty { get; }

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
