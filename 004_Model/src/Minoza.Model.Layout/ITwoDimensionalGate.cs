using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// A gate drawn on a two-dimensional scan as segments.
    /// </summary>
    public interface ITwoDimensionalGate
    {
        /// <summary>
        /// Gets the gate shown.
        /// </summary>
        GateID Id { get; }

        /// <summary>
        /// Gets the color of the gate.
        /// </summary>
        Color Color { get; }

        /// <summary>
        /// Gets how the gate is configured.
        /// </summary>
        GateConfigurationType GateConfigurationType { get; }

        /// <summary>
        /// Gets the horizontal axis of the segments.
        /// </summary>
        IAxis XAxis { get; }

        /// <summary>
        /// Gets the vertical axis of the segments.
        /// </summary>
        IAxis YAxis { get; }

        /// <summary>
        /// Gets whether the gate is selected.
        /// </summary>
        IValueProperty<bool> IsSelected { get; }

        /// <summary>
        /// Gets whether the gate is shown.
        /// </summary>
        IValueProperty<bool> IsVisible { get; }

        /// <summary>
        /// Gets whether the gate is shown only on the cursor.
        /// </summary>
        bool DisplayOnCursor { get; }

        /// <summary>
        /// Gets the segments of the gate, by index.
        /// </summary>
        IObservableReadOnlyDictionary<int, TwoDimensionalSegment> Segments { get; }
    }
}
