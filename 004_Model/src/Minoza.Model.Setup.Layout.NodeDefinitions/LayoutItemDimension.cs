namespace Minoza.Model.Setup.Layout.NodeDefinitions
{
    /// <summary>
    /// The size of a layout node: its share of the parent and its limits in pixels.
    /// </summary>
    public class LayoutItemDimension
    {
        /// <summary>
        /// Gets or sets the share of the parent the node takes.
        /// </summary>
        public double LayoutProportion { get; set; }

        /// <summary>
        /// Gets or sets the minimum size, in pixels; 0 for none.
        /// </summary>
        public int MinimumPixels { get; set; }

        /// <summary>
        /// Gets or sets the maximum size, in pixels; 0 for none.
        /// </summary>
        public int MaximumPixels { get; set; }

        /// <summary>
        /// Gets or sets whether the node is the last of a series of scans of several groups.
        /// </summary>
        public bool IsMultiLastNode { get; set; }
    }
}
