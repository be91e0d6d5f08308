namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The applications that write setups (saved form of the model's Version.ApplicationType).
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>PHASER.</summary>
        PHASER,

        /// <summary>Omni Scan MX.</summary>
        OmniScanMX
    }
}
