namespace Minoza.Model.Display
{
    /// <summary>
    /// The unit systems of the values shown.
    /// </summary>
    public enum UnitSystem
    {
        /// <summary>
        /// Metric units (ultrasound units are metric).
        /// </summary>
        Metric,

        /// <summary>
        /// Same as <see cref="Metric"/>.
        /// </summary>
        Ultrasound = Metric,

        /// <summary>
        /// English (imperial) units.
        /// </summary>
        English
    }
}
