using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// The layout selectors of the views other than the main one.
    /// </summary>
    public interface ILayoutSelectors
    {
        /// <summary>
        /// Gets the layouts of the focal law sets view.
        /// </summary>
        ILayoutSelector LayoutFocalLawSets { get; }

        /// <summary>
        /// Gets the layouts of the specimen view.
        /// </summary>
        ILayoutSelector LayoutSpecimen { get; }

        /// <summary>
        /// Gets the layouts of the probe view.
        /// </summary>
        ILayoutSelector LayoutProbe { get; }

        /// <summary>
        /// Gets whether the probe view of the current group is shown.
        /// </summary>
        IValueProperty<bool> IsGroupProbeVisualizationModeCurrent { get; }
    }
}
