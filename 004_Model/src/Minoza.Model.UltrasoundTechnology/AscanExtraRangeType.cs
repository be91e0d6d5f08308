namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// How much the acquired A-scan range is extended beyond the displayed range.
    /// </summary>
    public enum AscanExtraRangeType
    {
        /// <summary>
        /// No extension.
        /// </summary>
        NoExtension,

        /// <summary>
        /// The range is extended by 10 mm.
        /// </summary>
        RangeAdd10mm,

        /// <summary>
        /// The start is moved 5 mm earlier and the range extended by 5 mm.
        /// </summary>
        StartMinus5mmRangeAdd5mm
    }
}
