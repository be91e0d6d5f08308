namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The unit systems (saved form of the model's Display.UnitSystem).
    /// </summary>
    public enum UnitSystem
    {
        /// <summary>Metric.</summary>
        Metric,

        /// <summary>English.</summary>
        English
    }
}
