namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The how the DAC/TCG curves of a group depend on each other, in the business setup of version 1.0R37.
    /// </summary>
    public enum CurveFamilyType
    {
        DependencyMode,
        IndependentMode,
        FamilyMode
    }
}
