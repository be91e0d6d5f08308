namespace Minoza.Model.Display.Colors
{
    /// <summary>
    /// The colours of the A-scan grid.
    /// </summary>
    public enum AscanGridColorType
    {
        /// <summary>
        /// White.
        /// </summary>
        White,

        /// <summary>
        /// Blue.
        /// </summary>
        Blue,

        /// <summary>
        /// Green.
        /// </summary>
        Green,

        /// <summary>
        /// Red.
        /// </summary>
        Red,

        /// <summary>
        /// Yellow.
        /// </summary>
        Yellow
    }
}
