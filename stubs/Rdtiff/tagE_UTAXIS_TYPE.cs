// Stand-in for the legacy RDTIFF file library (device side), which can't be had: an enumeration of its native header,
// with only the values 003 names. Their numbers in the native header are unknown: here they follow one another from 0.
namespace Rdtiff
{
    /// <summary>
    /// The legacy palette axis types.
    /// </summary>
    public enum tagE_UTAXIS_TYPE
    {
        eUTAXIS_INTENSITY,
        eUTAXIS_NOISE,
        eUTAXIS_NOISE_POINT
    }
}
