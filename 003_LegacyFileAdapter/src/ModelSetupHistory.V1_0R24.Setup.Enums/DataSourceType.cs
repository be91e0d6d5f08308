namespace ModelSetupHistory.V1_0R24.Setup.Enums
{
    /// <summary>
    /// The source of the data of a group, in the model setup of version 1.0R24.
    /// </summary>
    public enum DataSourceType
    {
        UT1,
        UT2,
        UT3,
        UT4,
        UT5,
        UT6,
        Rf
    }
}
