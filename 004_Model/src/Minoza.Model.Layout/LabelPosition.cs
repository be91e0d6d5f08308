namespace Minoza.Model.Layout
{
    /// <summary>
    /// Where the label of a line indicator is shown relative to its line.
    /// </summary>
    public enum LabelPosition
    {
        /// <summary>
        /// Above the line.
        /// </summary>
        Top = 0,

        /// <summary>
        /// Below the line.
        /// </summary>
        Bottom = 1,

        /// <summary>
        /// On the left of the line.
        /// </summary>
        Left = 2,

        /// <summary>
        /// After the value the line shows.
        /// </summary>
        AfterValue = 3,

        /// <summary>
        /// Inside the scan, on the line.
        /// </summary>
        Inside = 4,

        /// <summary>
        /// Same as <see cref="Top"/>.
        /// </summary>
        Above = Top,

        /// <summary>
        /// Same as <see cref="Bottom"/>.
        /// </summary>
        Below = Bottom,

        /// <summary>
        /// Before the line: same as <see cref="Left"/>.
        /// </summary>
        Before = Left
    }
}
