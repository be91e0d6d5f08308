using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// A scan of a whole formation (S-scan, end view): its gates, legs, context cursor and weld overlay.
    /// </summary>
    public interface IFormationScan : ISurfaceScan
    {
        /// <summary>
        /// Gets the gates drawn on the scan.
        /// </summary>
        IObservableReadOnlyList<ITwoDimensionalGate> Gates { get; }

        /// <summary>
        /// Gets the legs drawn on the scan.
        /// </summary>
        IObservableReadOnlyList<ITwoDimensionalCursor> Legs { get; }

        /// <summary>
        /// Gets whether the enabled gates are shown.
        /// </summary>
        IValueProperty<bool> AreEnabledGatesVisible { get; }

        /// <summary>
        /// Gets whether the legs are shown.
        /// </summary>
        IValueProperty<bool> AreLegsVisible { get; }

        /// <summary>
        /// Gets the cursor of the current context.
        /// </summary>
        ITwoDimensionalCursor ContextCursor { get; }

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
        /// Gets the rectification of the signal.
        /// </summary>
        IChoiceProperty<RectificationType> RectificationTypeChoiceProperty { get; }

        /// <summary>
        /// Subscribes a handler to the formation cycles.
        /// </summary>
        /// <param name="cycleHandler">The handler.</param>
        void SubscribeCycleHandler(FormationCycleHandler cycleHandler);

        /// <summary>
        /// Unsubscribes a handler from the formation cycles.
        /// </summary>
        /// <param name="cycleHandler">The handler.</param>
        void UnsubscribeCycleHandler(FormationCycleHandler cycleHandler);
    }
}
