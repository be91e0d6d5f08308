namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// Links the zoom and pan of the axes of one type of the groups.
    /// </summary>
    internal interface IAxisTypeZoomAndPanLinker
    {
        /// <summary>
        /// Gets the zoom and pan shared by the linked groups.
        /// </summary>
        IZoomPan LinkedZoomPan { get; }

        /// <summary>
        /// Links the zoom and pan of a group.
        /// </summary>
        void Add(IZooms zooms);

        /// <summary>
        /// Unlinks the zoom and pan of a group.
        /// </summary>
        void Remove(IZooms zooms);

        /// <summary>
        /// Unlinks all the groups.
        /// </summary>
        void Clear();
    }
}
