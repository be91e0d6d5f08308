namespace Minoza.Model.Layout
{
    /// <summary>
    /// The kind of an area node of a layout tree.
    /// </summary>
    public enum AreaType
    {
        /// <summary>
        /// An area that shows a scan.
        /// </summary>
        Scan,

        /// <summary>
        /// An area that shows something else than a scan (text, C-scan image).
        /// </summary>
        Custom
    }
}
