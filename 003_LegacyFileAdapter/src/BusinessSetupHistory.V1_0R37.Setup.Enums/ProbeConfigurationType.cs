namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The configuration of a conventional probe, in the business setup of version 1.0R37.
    /// </summary>
    public enum ProbeConfigurationType
    {
        Contact,
        AngleBeam
    }
}
