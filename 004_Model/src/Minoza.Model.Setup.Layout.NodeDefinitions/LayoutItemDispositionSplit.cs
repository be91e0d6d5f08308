using System.Collections.Generic;
using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup.Layout.NodeDefinitions
{
    /// <summary>
    /// A split node of a layout disposition: its child nodes side by side or one above the other.
    /// </summary>
    public class LayoutItemDispositionSplit
    {
        /// <summary>
        /// Gets or sets how the child nodes are laid out.
        /// </summary>
        public OrientationType Orientation { get; set; }

        /// <summary>
        /// Gets or sets the width of the node; null to fill.
        /// </summary>
        public LayoutItemDimension Width { get; set; }

        /// <summary>
        /// Gets or sets the height of the node; null to fill.
        /// </summary>
        public LayoutItemDimension Height { get; set; }

        /// <summary>
        /// Gets or sets the child split nodes, laid out first.
        /// </summary>
        public List<LayoutItemDispositionSplit> SplitterChildNodes { get; set; } = new List<LayoutItemDispositionSplit>();

        /// <summary>
        /// Gets or sets the child scan nodes.
        /// </summary>
        public List<LayoutItemDispositionScan> ScanChildNodes { get; set; } = new List<LayoutItemDispositionScan>();
    }
}
