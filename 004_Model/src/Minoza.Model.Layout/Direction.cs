namespace Minoza.Model.Layout
{
    /// <summary>
    /// The side of a display axis where its values start: <see cref="Left"/> and <see cref="Up"/> keep the axis ratio
    /// as it is, <see cref="Right"/> and <see cref="Down"/> invert it.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// The values start on the left and grow to the right.
        /// </summary>
        Left = 0,

        /// <summary>
        /// The values start on the right and grow to the left.
        /// </summary>
        Right = 1,

        /// <summary>
        /// The values start at the top and grow downwards.
        /// </summary>
        Up = 2,

        /// <summary>
        /// The values start at the bottom and grow upwards.
        /// </summary>
        Down = 3,

        /// <summary>
        /// Same as <see cref="Left"/>.
        /// </summary>
        LeftToRight = Left,

        /// <summary>
        /// Same as <see cref="Right"/>.
        /// </summary>
        RightToLeft = Right,

        /// <summary>
        /// Same as <see cref="Up"/>.
        /// </summary>
        TopToBottom = Up,

        /// <summary>
        /// Same as <see cref="Down"/>.
        /// </summary>
        BottomToTop = Down,

        /// <summary>
        /// The axis keeps its ratio (same as <see cref="Left"/>).
        /// </summary>
        Normal = Left,

        /// <summary>
        /// Same as <see cref="Normal"/>.
        /// </summary>
        Forward = Left,

        /// <summary>
        /// Same as <see cref="Normal"/>.
        /// </summary>
        Positive = Left,

        /// <summary>
        /// The axis inverts its ratio (same as <see cref="Right"/>).
        /// </summary>
        Inverted = Right,

        /// <summary>
        /// Same as <see cref="Inverted"/>.
        /// </summary>
        Reversed = Right,

        /// <summary>
        /// Same as <see cref="Inverted"/>.
        /// </summary>
        Backward = Right,

        /// <summary>
        /// Same as <see cref="Inverted"/>.
        /// </summary>
        Negative = Right
    }
}
