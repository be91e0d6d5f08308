namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The type of an inspection, in the business setup of version 1.0R37.
    /// </summary>
    public enum InspectionType
    {
        OnSite,
        Stationary
    }
}
