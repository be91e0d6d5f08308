namespace Minoza.Model.Data
{
    /// <summary>
    /// How cursors move, the two modes offered: by jumps, the reference cursor moving alone, or by steps, the measure cursor
    /// following the reference. The names the cursor position pairs switch on are synonyms of these two.
    /// </summary>
    public enum CursorMovingMode
    {
        /// <summary>
        /// The cursor jumps to the position: moving the reference changes the difference.
        /// </summary>
        Jump,

        /// <summary>
        /// Same as <see cref="Jump"/>: moving the reference changes the difference, the indication.
        /// </summary>
        DifferenceMovesIndication = Jump,

        /// <summary>
        /// Same as <see cref="Jump"/>: the reference cursor moves alone.
        /// </summary>
        Reference = Jump,

        /// <summary>
        /// The cursor moves by steps: the measure follows the reference, keeping the difference.
        /// </summary>
        Step,

        /// <summary>
        /// Same as <see cref="Step"/>: moving the reference or changing the difference moves the measure, the source.
        /// </summary>
        DifferenceMovesSource = Step,

        /// <summary>
        /// Same as <see cref="Step"/>: the measure cursor moves with the reference.
        /// </summary>
        Measure = Step
    }
}
