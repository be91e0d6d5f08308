// Stand-in for the legacy RDTIFF file library (device side), which can't be had: an enumeration of its native header,
// with only the values 003 names. Their numbers in the native header are unknown: here they follow one another from 0.
namespace Rdtiff
{
    /// <summary>
    /// The legacy layouts.
    /// </summary>
    public enum tageLayoutID
    {
        eSimpleA,
        eCompoundA,
        eTOFDSingleA,
        eSimpleX,
        eSimpleAX,
        eSimpleC,
        eSimpleTXT,
        eSimpleXY,
        eUniversal4DeadwallHybrid,
        eSimpleXC,
        eAnnularScanLayout,
        eUniversal4,
        eAutoAscanAndCscanView,
        eAscanXCscanYLayout,
        eAscan16Layout,
        eAscan8Layout,
        eAscanMatrix1616Layout,
        eAscanLogicalLayout,
        eAscan4UltrasonicLayout,
        eAscan4LevelLayout,
        eAscan4Level2Layout,
        eAscan4UltDualLayout,
        eAscan4UltralLayout,
        eAscan4UltralPlusLayout,
        eAscan4Ult8Layout,
        eAScanCScanCScan,
        eLaminationLayout,
        eAScanAnnularLayout,
        eUniversal4DualRotation,
        eAScanCScanCScanDebug,
        eAscan4GroupLayout,
        eHybridLayout,
        eCompoundARF,
        eAscan4LayerLayout,
        eSimpleTimeCscanTimesAScan
    }
}
