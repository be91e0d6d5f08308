namespace Minoza.Model.Alarm
{
    /// <summary>
    /// The thickness limit an alarm condition watches.
    /// </summary>
    public enum ThicknessLimitType
    {
        /// <summary>
        /// The thickness is below the minimum.
        /// </summary>
        Lower,

        /// <summary>
        /// The thickness is above the maximum.
        /// </summary>
        Higher
    }
}
