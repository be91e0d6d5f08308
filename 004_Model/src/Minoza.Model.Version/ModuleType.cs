namespace Minoza.Model.Version
{
    /// <summary>
    /// The acquisition modules of the instruments.
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        /// The Edge module.
        /// </summary>
        Edge,

        /// <summary>
        /// The Topaz LPA module.
        /// </summary>
        TopazLPA,

        /// <summary>
        /// The Focus LT module.
        /// </summary>
        FocusLT,

        /// <summary>
        /// The Antaeus module.
        /// </summary>
        Antaeus
    }
}
