namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The rectification of the receiver, in the business setup of version 1.0R37.
    /// </summary>
    public enum RectificationType
    {
        FullSine,
        HalfSinePositive,
        HalfSineNegative,
        Radio
    }
}
