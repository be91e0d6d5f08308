namespace Minoza.Model.Layout
{
    /// <summary>
    /// The kind of a node of a layout tree.
    /// </summary>
    public enum NodeType
    {
        /// <summary>
        /// A node split in child nodes.
        /// </summary>
        Split = 0,

        /// <summary>
        /// An area that shows a scan or a custom view.
        /// </summary>
        Area = 1,

        /// <summary>
        /// A ruler.
        /// </summary>
        Ruler = 2,

        /// <summary>
        /// A scan area: same as <see cref="Area"/>.
        /// </summary>
        Scan = Area
    }
}
