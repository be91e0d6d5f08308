namespace Minoza.Model
{
    /// <summary>
    /// The model's debug switches, set from the application's debug menu; all off by default.
    /// </summary>
    public static class DebugOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether acquisitions are written to a large data file.
        /// </summary>
        public static bool UseLargeX3File { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ultrasound unit mode is offered.
        /// </summary>
        public static bool EnableUltrasoundMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the S-scans are not computed nor displayed.
        /// </summary>
        public static bool DisableSScan { get; set; }
    }
}
