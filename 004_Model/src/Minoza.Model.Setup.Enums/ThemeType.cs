namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The display themes (saved form of the model's Display.ThemeType).
    /// </summary>
    public enum ThemeType
    {
        /// <summary>Dark.</summary>
        Dark
    }
}
