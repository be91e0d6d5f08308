namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The transceiver mode of a probe, in the business setup of version 1.0R37.
    /// </summary>
    public enum TransceiverMode
    {
        Twin,
        Tofd
    }
}
