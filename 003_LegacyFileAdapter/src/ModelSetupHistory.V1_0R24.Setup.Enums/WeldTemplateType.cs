namespace ModelSetupHistory.V1_0R24.Setup.Enums
{
    /// <summary>
    /// The weld templates, in the model setup of version 1.0R24.
    /// </summary>
    public enum WeldTemplateType
    {
        NPeakXAscanButt_SimpleSingleDouble,
        NPeakXAscan_5Cover,
        OnePeakXAscan_5LSI,
        OnePeakXAscan_5LOF,
        OnePeakXAscan_4Crown,
        OnePeakXAscan_2Circ
    }
}
