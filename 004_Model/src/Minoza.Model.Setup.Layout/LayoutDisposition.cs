using Minoza.Model.Setup.Layout.NodeDefinitions;

namespace Minoza.Model.Setup.Layout
{
    /// <summary>
    /// The disposition of a layout: a tree of split nodes whose leaves are scan nodes, or a single scan node.
    /// </summary>
    public class LayoutDisposition
    {
        /// <summary>
        /// Gets or sets the identifier of the layout.
        /// </summary>
        public int LayoutID { get; set; }

        /// <summary>
        /// Gets or sets the name of the disposition, for debugging.
        /// </summary>
        public string DebugName { get; set; }

        /// <summary>
        /// Gets or sets the scan node of a disposition made of a single scan; null otherwise.
        /// </summary>
        public LayoutItemDispositionScan Scan { get; set; }

        /// <summary>
        /// Gets or sets the root split node; null for a disposition made of a single scan.
        /// </summary>
        public LayoutItemDispositionSplit Split { get; set; }
    }
}
