namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The type of an encoder, in the business setup of version 1.0R37.
    /// </summary>
    public enum EncoderType
    {
        Linear,
        Time
    }
}
