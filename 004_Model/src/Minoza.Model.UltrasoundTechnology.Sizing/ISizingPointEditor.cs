using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Sizing
{
    /// <summary>
    /// A point of a sizing curve that can be edited.
    /// </summary>
    public interface ISizingPointEditor
    {
        /// <summary>
        /// Gets the position of the point along the beam.
        /// </summary>
        INumericProperty<double> Position { get; }

        /// <summary>
        /// Gets the value of the point (gain).
        /// </summary>
        INumericProperty<double> Value { get; }

        /// <summary>
        /// Gets whether the point is selected to be deleted.
        /// </summary>
        IValueProperty<bool> IsSelectedForDeletion { get; }
    }
}
