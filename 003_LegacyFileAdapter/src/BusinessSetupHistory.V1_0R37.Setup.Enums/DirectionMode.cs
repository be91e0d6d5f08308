namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The direction an encoder counts in, in the business setup of version 1.0R37.
    /// </summary>
    public enum DirectionMode
    {
        Unidirectional,
        Bidirectional,
        Automatic
    }
}
