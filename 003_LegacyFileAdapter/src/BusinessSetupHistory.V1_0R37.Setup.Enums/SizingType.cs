namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The sizing type of a group, in the business setup of version 1.0R37.
    /// </summary>
    public enum SizingType
    {
        SixdB,
        TwentydB,
        Engineering
    }
}
