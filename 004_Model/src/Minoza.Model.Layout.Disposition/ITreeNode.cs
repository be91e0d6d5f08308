namespace Minoza.Model.Layout.Disposition
{
    /// <summary>
    /// A node of a layout tree.
    /// </summary>
    public interface ITreeNode
    {
        /// <summary>
        /// Gets the name of the node.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the identifier of the node.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the width of the node.
        /// </summary>
        IDimension Width { get; }

        /// <summary>
        /// Gets the height of the node.
        /// </summary>
        IDimension Height { get; }

        /// <summary>
        /// Gets the kind of the node.
        /// </summary>
        NodeType NodeType { get; }

        /// <summary>
        /// Gets the smallest width of the node and its children, in pixels.
        /// </summary>
        /// <returns>The width in pixels.</returns>
        int GetMinimumWidthPixels();

        /// <summary>
        /// Gets the smallest height of the node and its children, in pixels.
        /// </summary>
        /// <returns>The height in pixels.</returns>
        int GetMinimumHeightPixels();
    }
}
