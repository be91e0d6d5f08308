using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Data;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// An A-scan: the signal of a beam with its gates, legs, sizing curve and grid.
    /// </summary>
    public interface IAscan : IPolylineScan
    {
        /// <summary>
        /// Gets the gates drawn on the A-scan.
        /// </summary>
        ILayoutGateCollection<GateID> LayoutGateCollection { get; }

        /// <summary>
        /// Gets whether the enabled gates are shown.
        /// </summary>
        IValueProperty<bool> AreEnabledGatesVisible { get; }

        /// <summary>
        /// Gets whether the legs are shown.
        /// </summary>
        IValueProperty<bool> AreLegsVisible { get; }

        /// <summary>
        /// Gets whether the gain reference lines are shown.
        /// </summary>
        IValueProperty<bool> AreGainReferenceOverlaysVisible { get; }

        /// <summary>
        /// Gets the sizing curve drawn on the A-scan.
        /// </summary>
        ISizingCurve SizingCurve { get; }

        /// <summary>
        /// Gets the lines of the legs.
        /// </summary>
        IObservableReadOnlyList<ILineIndicator> Legs { get; }

        /// <summary>
        /// Gets the gain reference lines.
        /// </summary>
        IObservableReadOnlyList<ILineIndicator> GainReferenceOverlays { get; }

        /// <summary>
        /// Gets whether the time corrected gain curve is shown.
        /// </summary>
        IValueProperty<bool> IsTimeCorrectedGainCurveVisible { get; }

        /// <summary>
        /// Gets the rectification of the signal.
        /// </summary>
        IChoiceProperty<RectificationType> RectificationTypeChoiceProperty { get; }

        /// <summary>
        /// Gets the grid of the A-scan.
        /// </summary>
        IGrid Grid { get; }

        /// <summary>
        /// Subscribes a handler to the A-scan cycles.
        /// </summary>
        /// <param name="cycleHandler">The handler.</param>
        void SubscribeCycleHandler(AscanCycleHandler cycleHandler);

        /// <summary>
        /// Unsubscribes a handler from the A-scan cycles.
        /// </summary>
        /// <param name="cycleHandler">The handler.</param>
        void UnsubscribeCycleHandler(AscanCycleHandler cycleHandler);
    }
}
