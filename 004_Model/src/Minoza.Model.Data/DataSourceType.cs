namespace Minoza.Model.Data
{
    /// <summary>
    /// Where the A-scan data of a group comes from: the whole signal or the signal tracked by a gate or the thickness.
    /// </summary>
    public enum DataSourceType
    {
        /// <summary>
        /// The whole signal.
        /// </summary>
        Normal,

        /// <summary>
        /// Same as <see cref="Normal"/>.
        /// </summary>
        Scope = Normal,

        /// <summary>
        /// The signal tracked on the gate (context tracking on amplitude).
        /// </summary>
        Gate,

        /// <summary>
        /// Same as <see cref="Gate"/>.
        /// </summary>
        ContextTracking = Gate,

        /// <summary>
        /// The signal tracked on the thickness (context tracking on thickness).
        /// </summary>
        Thickness,

        /// <summary>
        /// Same as <see cref="Thickness"/>.
        /// </summary>
        IC = Thickness
    }
}
