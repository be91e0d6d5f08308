using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// A labelled line drawn across a scan at a value of an axis.
    /// </summary>
    public interface ILineIndicator
    {
        /// <summary>
        /// Gets the axis the value of the line belongs to.
        /// </summary>
        IAxis ReferenceAxis { get; }

        /// <summary>
        /// Gets the orientation of the line.
        /// </summary>
        Orientation LineOrientation { get; }

        /// <summary>
        /// Gets where the label is shown.
        /// </summary>
        LabelPosition LabelPosition { get; }

        /// <summary>
        /// Gets the text of the label.
        /// </summary>
        IValueProperty<string> LabelText { get; }

        /// <summary>
        /// Gets the value of the axis where the line is drawn.
        /// </summary>
        INumericProperty<double> Value { get; }

        /// <summary>
        /// Gets whether the line is shown.
        /// </summary>
        IValueProperty<bool> IsVisible { get; }

        /// <summary>
        /// Gets whether the label is shown.
        /// </summary>
        IValueProperty<bool> IsLabelVisible { get; }
    }
}
