namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The edge of the signal a gate detects, in the business setup of version 1.0R37.
    /// </summary>
    public enum GateSignalPolarity
    {
        PositiveEdge,
        NegativeEdge,
        EitherEdge
    }
}
