namespace Minoza.Model.Layout
{
    /// <summary>
    /// The point of view of a scan plan on the specimen.
    /// </summary>
    public enum Perspective
    {
        /// <summary>
        /// From the front: index horizontally, depth vertically.
        /// </summary>
        Front = 0,

        /// <summary>
        /// From the side: scan horizontally, depth vertically.
        /// </summary>
        Side = 1,

        /// <summary>
        /// From the top: index horizontally, scan vertically.
        /// </summary>
        Top = 2,

        /// <summary>
        /// The free 3D view, without axes.
        /// </summary>
        Front3DOnly = 3,

        /// <summary>
        /// Same as <see cref="Front"/>.
        /// </summary>
        FrontView = Front,

        /// <summary>
        /// Same as <see cref="Front"/>.
        /// </summary>
        EndView = Front,

        /// <summary>
        /// The view along the index axis: same as <see cref="Front"/>.
        /// </summary>
        Index = Front,

        /// <summary>
        /// Same as <see cref="Side"/>.
        /// </summary>
        SideView = Side,

        /// <summary>
        /// Same as <see cref="Side"/>.
        /// </summary>
        RightView = Side,

        /// <summary>
        /// Same as <see cref="Top"/>.
        /// </summary>
        TopView = Top,

        /// <summary>
        /// Same as <see cref="Front3DOnly"/>.
        /// </summary>
        Perspective3D = Front3DOnly,

        /// <summary>
        /// Same as <see cref="Front3DOnly"/>.
        /// </summary>
        FreeView = Front3DOnly,

        /// <summary>
        /// Same as <see cref="Front3DOnly"/>.
        /// </summary>
        IsometricView = Front3DOnly,

        /// <summary>
        /// The plan in 3D, where zooming is off: same as <see cref="Front3DOnly"/>.
        /// </summary>
        Plan = Front3DOnly
    }
}
