namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The acquisition modules (saved form of the model's Version.ModuleType).
    /// </summary>
    public enum ModuleType
    {
        /// <summary>Edge.</summary>
        Edge,

        /// <summary>Topaz LPA.</summary>
        TopazLPA,

        /// <summary>Focus LT.</summary>
        FocusLT,

        /// <summary>Antaeus.</summary>
        Antaeus
    }
}
