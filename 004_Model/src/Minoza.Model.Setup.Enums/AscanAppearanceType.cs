namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// How the A-scan signal is drawn (saved form of the model's Display.SignalAppearanceType).
    /// </summary>
    public enum AscanAppearanceType
    {
        /// <summary>Absolute.</summary>
        Absolute
    }
}
