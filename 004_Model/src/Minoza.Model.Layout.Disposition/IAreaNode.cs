namespace Minoza.Model.Layout.Disposition
{
    /// <summary>
    /// A leaf of a layout tree: an area that shows a scan or a custom view.
    /// </summary>
    public interface IAreaNode : ITreeNode
    {
        /// <summary>
        /// Gets the kind of the area.
        /// </summary>
        AreaType AreaType { get; }

        /// <summary>
        /// Gets the kind of scan the area shows.
        /// </summary>
        ScanType ScanType { get; }
    }
}
