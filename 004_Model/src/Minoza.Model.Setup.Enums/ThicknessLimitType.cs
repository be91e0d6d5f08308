namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The thickness limits of an alarm condition (saved form of the model's Alarm.ThicknessLimitType).
    /// </summary>
    public enum ThicknessLimitType
    {
        /// <summary>Lower.</summary>
        Lower,

        /// <summary>Higher.</summary>
        Higher
    }
}
