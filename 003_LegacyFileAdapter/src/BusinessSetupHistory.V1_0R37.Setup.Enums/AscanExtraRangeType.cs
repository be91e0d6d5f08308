namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The extension of the A-scan range, in the business setup of version 1.0R37.
    /// </summary>
    public enum AscanExtraRangeType
    {
        NoExtension,
        RangeAdd10mm,
        StartMinus5mmRangeAdd5mm,
        StartMinus10mmRangeAdd10mm
    }
}
