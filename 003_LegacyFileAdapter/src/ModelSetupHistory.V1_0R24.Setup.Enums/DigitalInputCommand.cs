namespace ModelSetupHistory.V1_0R24.Setup.Enums
{
    /// <summary>
    /// The command a digital input gives, in the model setup of version 1.0R24.
    /// </summary>
    public enum DigitalInputCommand
    {
        Unknown,
        HardwareSynchro,
        HardwareSave,
        HardwareTrigger,
        EncoderChannelA,
        EncoderChannelB
    }
}
