namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The event a gate measures on, in the business setup of version 1.0R37.
    /// </summary>
    public enum GateEventType
    {
        Flank,
        Crossing
    }
}
