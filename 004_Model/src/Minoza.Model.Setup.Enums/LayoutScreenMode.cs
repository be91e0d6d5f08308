namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// How the layout uses the screen (saved form of the model's Display.LayoutScreenMode).
    /// </summary>
    public enum LayoutScreenMode
    {
        /// <summary>Normal.</summary>
        Normal
    }
}
