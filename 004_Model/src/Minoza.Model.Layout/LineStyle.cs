namespace Minoza.Model.Layout
{
    /// <summary>
    /// The style of a line of a grid.
    /// </summary>
    public enum LineStyle
    {
        /// <summary>
        /// No line.
        /// </summary>
        None = 0,

        /// <summary>
        /// A solid line.
        /// </summary>
        Solid = 1,

        /// <summary>
        /// A dashed line.
        /// </summary>
        DASH = 2,

        /// <summary>
        /// A fine line: same as <see cref="Solid"/>.
        /// </summary>
        FINE = Solid
    }
}
