namespace Minoza.Model.File
{
    /// <summary>
    /// The settings kept on the instrument between sessions, outside the setups.
    /// </summary>
    public interface ILocalSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether the geographic location is on.
        /// </summary>
        bool IsGeoLocationEnabled { get; set; }

        /// <summary>
        /// Gets or sets the last traceability form file used.
        /// </summary>
        string LastTraceabilityForm { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the probes are detected when plugged.
        /// </summary>
        bool ProbeAutoDetect { get; set; }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        void Save();
    }
}
