// Stand-in for the legacy RDTIFF file library (device side), which can't be had: an enumeration of its native header,
// with only the values 003 names. Their numbers in the native header are unknown: here they follow one another from 0.
namespace Rdtiff
{
    /// <summary>
    /// The source of a legacy A-scan.
    /// </summary>
    public enum tagE_UT_ASCAN_SOURCE
    {
        UT_ASCAN_SOURCE_UT_1,
        UT_ASCAN_SOURCE_UT_2,
        UT_ASCAN_SOURCE_UT_3,
        UT_ASCAN_SOURCE_UT_4,
        UT_ASCAN_SOURCE_UT_5,
        UT_ASCAN_SOURCE_UT_6,
        UT_ASCAN_SOURCE_RF
    }
}
