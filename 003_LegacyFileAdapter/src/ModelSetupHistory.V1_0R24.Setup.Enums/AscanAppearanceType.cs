namespace ModelSetupHistory.V1_0R24.Setup.Enums
{
    /// <summary>
    /// The appearance of the A-scan, in the model setup of version 1.0R24.
    /// </summary>
    public enum AscanAppearanceType
    {
        RegularColor,
        ColoredAmplitudeMap,
        NegativeColoredAmplitudeMap,
        BlackAndWhite
    }
}
