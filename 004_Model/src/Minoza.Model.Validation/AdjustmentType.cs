namespace Minoza.Model.Validation
{
    /// <summary>
    /// What was adjusted while applying or converting a setup.
    /// </summary>
    public enum AdjustmentType
    {
        /// <summary>
        /// The sizing type was adjusted.
        /// </summary>
        SizingType,

        /// <summary>
        /// The curve type was taken from its encoded form.
        /// </summary>
        CurveTypeFromEncoded,

        /// <summary>
        /// The curve family was taken from its encoded form.
        /// </summary>
        CurveFamilyTypeFromEncoded
    }
}
