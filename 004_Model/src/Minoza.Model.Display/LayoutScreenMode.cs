namespace Minoza.Model.Display
{
    /// <summary>
    /// How the layout uses the screen.
    /// </summary>
    public enum LayoutScreenMode
    {
        /// <summary>
        /// The layout uses its usual area.
        /// </summary>
        Normal
    }
}
