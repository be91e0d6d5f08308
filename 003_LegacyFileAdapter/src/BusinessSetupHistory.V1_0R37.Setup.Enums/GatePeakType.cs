namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The peak a gate takes, in the business setup of version 1.0R37.
    /// </summary>
    public enum GatePeakType
    {
        FirstPeak,
        StrongestPeak
    }
}
