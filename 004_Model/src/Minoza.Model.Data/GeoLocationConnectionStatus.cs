namespace Minoza.Model.Data
{
    /// <summary>
    /// The state of the connection to the geographic location service.
    /// </summary>
    public enum GeoLocationConnectionStatus
    {
        /// <summary>
        /// The location is off.
        /// </summary>
        Disabled,

        /// <summary>
        /// The service is there, not connected yet.
        /// </summary>
        Available,

        /// <summary>
        /// The service gives locations.
        /// </summary>
        Connected,

        /// <summary>
        /// The service is lost.
        /// </summary>
        Disconnected
    }
}
