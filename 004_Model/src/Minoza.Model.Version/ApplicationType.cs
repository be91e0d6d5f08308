namespace Minoza.Model.Version
{
    /// <summary>
    /// The applications that write setups.
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// The PHASER application.
        /// </summary>
        PHASER,

        /// <summary>
        /// The OmniScan MX application.
        /// </summary>
        OmniScanMX
    }
}
