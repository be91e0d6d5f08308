namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The type of a weld, in the business setup of version 1.0R37.
    /// </summary>
    public enum WeldType
    {
        Circumferential,
        Longitudinal
    }
}
