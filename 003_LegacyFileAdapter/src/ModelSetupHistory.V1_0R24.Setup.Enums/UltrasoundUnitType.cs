namespace ModelSetupHistory.V1_0R24.Setup.Enums
{
    /// <summary>
    /// The unit system of a group, in the model setup of version 1.0R24.
    /// </summary>
    public enum UltrasoundUnitType
    {
        Metric,
        English
    }
}
