namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The inspection technique of a group, in the business setup of version 1.0R37.
    /// </summary>
    public enum InspectionTechnique
    {
        PulseEcho,
        TransmitReceive
    }
}
