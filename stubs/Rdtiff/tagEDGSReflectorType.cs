// Stand-in for the legacy RDTIFF file library (device side), which can't be had: an enumeration of its native header,
// with only the values 003 names. Their numbers in the native header are unknown: here they follow one another from 0.
namespace Rdtiff
{
    /// <summary>
    /// The legacy DGS reflector types.
    /// </summary>
    public enum tagEDGSReflectorType
    {
        eDGS_FBH,
        eDGS_CBH,
        eDGS_SDH,
        eDGS_EDMSN,
        eDGS_USER_DEFINED
    }
}
