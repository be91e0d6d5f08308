using System.Collections.Generic;

namespace Minoza.Model.Layout.Disposition
{
    /// <summary>
    /// The tree of splits and areas of a layout.
    /// </summary>
    public interface ILayoutTree
    {
        /// <summary>
        /// Gets the name of the layout.
        /// </summary>
        string LayoutName { get; }

        /// <summary>
        /// Gets the number of scans of the layout.
        /// </summary>
        int ScanCount { get; }

        /// <summary>
        /// Gets the root of the tree.
        /// </summary>
        ITreeNode RootNode { get; }

        /// <summary>
        /// Gets the areas that show a scan.
        /// </summary>
        IReadOnlyList<IScanNode> ScanNodes { get; }
    }
}
