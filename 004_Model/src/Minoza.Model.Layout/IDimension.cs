using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// The size of a node of a layout along one direction.
    /// </summary>
    public interface IDimension
    {
        /// <summary>
        /// Gets the share of the parent's size the node takes.
        /// </summary>
        float LayoutProportion { get; }

        /// <summary>
        /// Gets the smallest size of the node, in pixels.
        /// </summary>
        int MinimumPixels { get; }

        /// <summary>
        /// Gets the largest size of the node, in pixels.
        /// </summary>
        int MaximumPixels { get; }

        /// <summary>
        /// Gets the size of the node on the screen, in pixels.
        /// </summary>
        INumericProperty<int> RealSizePixels { get; }

        /// <summary>
        /// Gets whether the node is the last of several of its parent.
        /// </summary>
        bool IsMultiLastNode { get; }
    }
}
