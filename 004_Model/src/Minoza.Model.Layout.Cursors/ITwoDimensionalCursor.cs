using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Layout.Axes;

namespace Minoza.Model.Layout.Cursors
{
    /// <summary>
    /// A cursor drawn on a two-dimensional scan as segments.
    /// </summary>
    public interface ITwoDimensionalCursor
    {
        /// <summary>
        /// Gets the horizontal axis of the segments.
        /// </summary>
        IAxis XAxis { get; }

        /// <summary>
        /// Gets the vertical axis of the segments.
        /// </summary>
        IAxis YAxis { get; }

        /// <summary>
        /// Gets the color of the cursor.
        /// </summary>
        Color Color { get; }

        /// <summary>
        /// Gets whether the cursor is selected.
        /// </summary>
        IValueProperty<bool> IsSelected { get; }

        /// <summary>
        /// Gets whether the cursor is shown.
        /// </summary>
        IValueProperty<bool> IsVisible { get; }

        /// <summary>
        /// Gets what the cursor is used for.
        /// </summary>
        CursorUsage Usage { get; }

        /// <summary>
        /// Gets the axis the value of the cursor belongs to.
        /// </summary>
        AxisType MainAxis { get; }

        /// <summary>
        /// Gets the value of the cursor on its main axis.
        /// </summary>
        INumericProperty<double> Value { get; }

        /// <summary>
        /// Gets the text of the label.
        /// </summary>
        IValueProperty<string> LabelText { get; }

        /// <summary>
        /// Gets whether the label is shown.
        /// </summary>
        IValueProperty<bool> IsLabelVisible { get; }

        /// <summary>
        /// Gets the segments of the cursor, by index.
        /// </summary>
        IObservableReadOnlyDictionary<int, TwoDimensionalSegment> Segments { get; }
    }
}
