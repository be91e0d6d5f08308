namespace Minoza.Model.Layout
{
    /// <summary>
    /// The side of a scan where a display axis is docked.
    /// </summary>
    public enum DockPosition
    {
        /// <summary>
        /// On the left side.
        /// </summary>
        Left,

        /// <summary>
        /// On the right side.
        /// </summary>
        Right,

        /// <summary>
        /// On the top side.
        /// </summary>
        Top,

        /// <summary>
        /// On the bottom side.
        /// </summary>
        Bottom
    }
}
