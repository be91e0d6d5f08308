namespace BusinessSetupHistory.V1_0R37.Setup.Enums
{
    /// <summary>
    /// The reflector a DGS curve is made for, in the business setup of version 1.0R37.
    /// </summary>
    public enum DistanceGainSizingReflectorType
    {
        FlatBottomHole,
        SideDrilledHole,
        SlotDrilledHole,
        ElectroDischargeMachineNotch,
        UserDefined
    }
}
