namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The what a gate follows: the shape of the specimen or its geometry, in the business setup of version 1.0R37.
    /// </summary>
    public enum GateConfigurationType
    {
        Shape,
        Geometric
    }
}
