namespace Minoza.Model.Data
{
    /// <summary>
    /// What a cursor is used for: the reference and measure cursors, the data cursor, the gate and layout cursors...
    /// </summary>
    public enum CursorUsage
    {
        /// <summary>
        /// The reference cursor.
        /// </summary>
        Reference,

        /// <summary>
        /// Same as <see cref="Reference"/>.
        /// </summary>
        Index = Reference,

        /// <summary>
        /// Same as <see cref="Reference"/>: the cursor the position pairs take as their reference.
        /// </summary>
        MeasuredCursor = Reference,

        /// <summary>
        /// Same as <see cref="Reference"/>.
        /// </summary>
        CursorA = Reference,

        /// <summary>
        /// Same as <see cref="Reference"/>.
        /// </summary>
        Cursor3 = Reference,

        /// <summary>
        /// Same as <see cref="Reference"/>.
        /// </summary>
        Start = Reference,

        /// <summary>
        /// Same as <see cref="Reference"/>.
        /// </summary>
        CursorUsageAmplitude = Reference,

        /// <summary>
        /// The measure cursor.
        /// </summary>
        Measure,

        /// <summary>
        /// Same as <see cref="Measure"/>.
        /// </summary>
        Scan = Measure,

        /// <summary>
        /// Same as <see cref="Measure"/>: the cursor the position pairs take as their measure.
        /// </summary>
        RequestedCursor = Measure,

        /// <summary>
        /// Same as <see cref="Measure"/>.
        /// </summary>
        Measurement = Measure,

        /// <summary>
        /// Same as <see cref="Measure"/>.
        /// </summary>
        CursorB = Measure,

        /// <summary>
        /// Same as <see cref="Measure"/>.
        /// </summary>
        Cursor2 = Measure,

        /// <summary>
        /// Same as <see cref="Measure"/>.
        /// </summary>
        Stop = Measure,

        /// <summary>
        /// The data cursor (the position played back).
        /// </summary>
        Data,

        /// <summary>
        /// Same as <see cref="Data"/>.
        /// </summary>
        Depth = Data,

        /// <summary>
        /// Same as <see cref="Data"/>.
        /// </summary>
        DataCursor = Data,

        /// <summary>
        /// Same as <see cref="Data"/>.
        /// </summary>
        Cursor1 = Data,

        /// <summary>
        /// Same as <see cref="Data"/>.
        /// </summary>
        View = Data,

        /// <summary>
        /// The cursor of the current context.
        /// </summary>
        Context,

        /// <summary>
        /// Same as <see cref="Context"/>.
        /// </summary>
        Independent = Context,

        /// <summary>
        /// The selector cursor.
        /// </summary>
        Selector,

        /// <summary>
        /// The cursor of a layout.
        /// </summary>
        Layout,

        /// <summary>
        /// The cursor of a gate.
        /// </summary>
        Gate,

        /// <summary>
        /// The cursor showing a leg of the beams.
        /// </summary>
        Leg
    }
}
