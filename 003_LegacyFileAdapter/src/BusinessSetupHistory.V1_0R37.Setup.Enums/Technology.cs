namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The technology of a group, in the business setup of version 1.0R37.
    /// </summary>
    public enum Technology
    {
        TECH_SCAN,
        TECH_TOFD
    }
}
