using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.Palette;
using Minoza.Model.Inspection;
using Minoza.Model.Layout.Data;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// A C-scan: data of a gate over the scan and index axes.
    /// </summary>
    public interface ICScan : ISurfaceScan
    {
        /// <summary>
        /// Gets the index of the data source shown.
        /// </summary>
        int DataSourceIndex { get; }

        /// <summary>
        /// Gets the palette of the data shown.
        /// </summary>
        IReadOnlyValueProperty<PaletteType> PaletteType { get; }

        /// <summary>
        /// Gets whether the scan axis is vertical.
        /// </summary>
        bool IsVertical { get; }

        /// <summary>
        /// Gets the kind of inspection.
        /// </summary>
        IReadOnlyValueProperty<InspectionType> InspectionType { get; }

        /// <summary>
        /// Tells whether the vertical axis is inverted.
        /// </summary>
        /// <returns>True when it is.</returns>
        bool IsVerticalAxisInverted();

        /// <summary>
        /// Tells whether the group shown is an ultrasound group.
        /// </summary>
        /// <returns>True when it is.</returns>
        bool IsUtGroup();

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
