namespace Minoza.Model.Data
{
    /// <summary>
    /// How cursors move: by jumps or steps, the reference or the measure, and what a difference moves.
    /// </summary>
    public enum CursorMovingMode
    {
        /// <summary>
        /// The cursor jumps to the position.
        /// </summary>
        Jump,

        /// <summary>
        /// The cursor moves by steps.
        /// </summary>
        Step,

        /// <summary>
        /// The measure cursor moves.
        /// </summary>
        Measure,

        /// <summary>
        /// The reference cursor moves.
        /// </summary>
        Reference,

        /// <summary>
        /// Changing the difference moves the source cursor.
        /// </summary>
        DifferenceMovesSource,

        /// <summary>
        /// Changing the difference moves the indication cursor.
        /// </summary>
        DifferenceMovesIndication
    }
}
