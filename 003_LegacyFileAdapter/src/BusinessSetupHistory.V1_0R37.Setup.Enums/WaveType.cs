namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The wave type of a probe, in the business setup of version 1.0R37.
    /// </summary>
    public enum WaveType
    {
        InternalSurface,
        ShearWave
    }
}
