namespace Minoza.Model.Display
{
    /// <summary>
    /// The colour themes of the application.
    /// </summary>
    public enum ThemeType
    {
        /// <summary>
        /// The dark theme.
        /// </summary>
        Dark
    }
}
