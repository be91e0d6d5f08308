namespace Minoza.Model.Display.Palette
{
    /// <summary>
    /// How the distance palette spreads its colours.
    /// </summary>
    public enum CScanPaletteMode
    {
        /// <summary>
        /// Linearly.
        /// </summary>
        Linear,

        /// <summary>
        /// Along a sigmoid.
        /// </summary>
        Sigmoid,

        /// <summary>
        /// Relatively to the zoomed range.
        /// </summary>
        ZoomedRelative
    }
}
