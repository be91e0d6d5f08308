namespace Minoza.Model.Position
{
    /// <summary>
    /// The kinds of positions of a group on an axis: the reference and measure cursors, the data cursor, the begin and end of a plane.
    /// </summary>
    public enum PositionType
    {
        /// <summary>
        /// The reference cursor position.
        /// </summary>
        Reference,

        /// <summary>
        /// Same as <see cref="Reference"/> (the start bound of a cursors zone).
        /// </summary>
        Begin = Reference,

        /// <summary>
        /// Same as <see cref="Reference"/>.
        /// </summary>
        Index = Reference,

        /// <summary>
        /// Same as <see cref="Reference"/>.
        /// </summary>
        None = Reference,

        /// <summary>
        /// Same as <see cref="Reference"/>.
        /// </summary>
        POSITION = Reference,

        /// <summary>
        /// The measure cursor position.
        /// </summary>
        Measure,

        /// <summary>
        /// Same as <see cref="Measure"/> (the end bound of a cursors zone).
        /// </summary>
        End = Measure,

        /// <summary>
        /// Same as <see cref="Measure"/>.
        /// </summary>
        Scan = Measure,

        /// <summary>
        /// Same as <see cref="Measure"/>.
        /// </summary>
        Measurement = Measure,

        /// <summary>
        /// Same as <see cref="Measure"/>.
        /// </summary>
        Gate0 = Measure,

        /// <summary>
        /// Same as <see cref="Measure"/>.
        /// </summary>
        BEAM_PATH = Measure,

        /// <summary>
        /// The data cursor position (the position played back).
        /// </summary>
        Data,

        /// <summary>
        /// Same as <see cref="Data"/>.
        /// </summary>
        ParentDepth = Data,

        /// <summary>
        /// Same as <see cref="Data"/>.
        /// </summary>
        Gate1 = Data,

        /// <summary>
        /// Same as <see cref="Data"/>.
        /// </summary>
        ACQUISITION = Data
    }
}
