namespace Minoza.Model.Layout
{
    /// <summary>
    /// The orientation of an axis, a line or a split on the screen.
    /// </summary>
    public enum Orientation
    {
        /// <summary>
        /// Along the width of the screen.
        /// </summary>
        Horizontal = 0,

        /// <summary>
        /// Along the height of the screen.
        /// </summary>
        Vertical = 1,

        /// <summary>
        /// Same as <see cref="Horizontal"/>.
        /// </summary>
        HORIZONTAL = Horizontal,

        /// <summary>
        /// Same as <see cref="Vertical"/>.
        /// </summary>
        VERTICAL = Vertical,

        /// <summary>
        /// An axis docked at the bottom: same as <see cref="Horizontal"/>.
        /// </summary>
        Bottom = Horizontal,

        /// <summary>
        /// An axis docked on the left: same as <see cref="Vertical"/>.
        /// </summary>
        Left = Vertical,

        /// <summary>
        /// An axis docked on the right: same as <see cref="Vertical"/>.
        /// </summary>
        Right = Vertical
    }
}
