namespace Minoza.Model.UltrasoundTechnology.Sizing
{
    /// <summary>
    /// How the curves of a sizing family are defined from the reference curve.
    /// </summary>
    public enum CurveFamilyType
    {
        /// <summary>
        /// The curves are offsets of the reference curve.
        /// </summary>
        DependencyMode,

        /// <summary>
        /// The curves are set independently.
        /// </summary>
        IndependentMode,

        /// <summary>
        /// Same as <see cref="IndependentMode"/>.
        /// </summary>
        CONICAL = IndependentMode,

        /// <summary>
        /// The curves form a family around the calibration reference.
        /// </summary>
        FamilyMode,

        /// <summary>
        /// Same as <see cref="FamilyMode"/>.
        /// </summary>
        CalibrationReference = FamilyMode,

        /// <summary>
        /// A curve of the family is being selected: the DAC curve, which tells it apart from every mode, hides.
        /// </summary>
        Selection
    }
}
