namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The orientation of a probe on its wedge, in the business setup of version 1.0R37.
    /// </summary>
    public enum ProbeOrientation
    {
        AlongWedge,
        PerpendicularToWedge
    }
}
