using System.Collections.Generic;

namespace Minoza.Model.Layout.Disposition
{
    /// <summary>
    /// A node of a layout tree split in child nodes side by side.
    /// </summary>
    public interface ISplitNode : ITreeNode
    {
        /// <summary>
        /// Gets the child nodes.
        /// </summary>
        IReadOnlyList<ITreeNode> Children { get; }

        /// <summary>
        /// Gets the direction in which the children follow each other.
        /// </summary>
        Orientation Orientation { get; }
    }
}
