using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Display
{
    /// <summary>
    /// What the views draw of the formation of a group.
    /// </summary>
    public interface IFormationVisualization
    {
        /// <summary>
        /// Gets whether the formation is drawn.
        /// </summary>
        IValueProperty<bool> IsVisible { get; }

        /// <summary>
        /// Gets what is drawn.
        /// </summary>
        IValueProperty<VisualizationType> CurrentType { get; }

        /// <summary>
        /// Gets the drawing of a total focusing method formation.
        /// </summary>
        ITotalFocusingMethodVisualization TotalFocusingMethodVisualization { get; }

        /// <summary>
        /// Gets the drawing of a phased array or conventional formation.
        /// </summary>
        IPhasedArrayConventionalVisualization PhasedArrayConventionalVisualization { get; }
    }
}
