// Stand-in for the legacy RDTIFF file library (device side), which can't be had: an enumeration of its native header,
// with only the values 003 names. Their numbers in the native header are unknown: here they follow one another from 0.
namespace Rdtiff
{
    /// <summary>
    /// The legacy sizing types (sizing methods and sizing curves).
    /// </summary>
    public enum tagESizingType
    {
        E_SIZING_TYPE_NORMAL,
        E_SIZING_TYPE_APA,
        E_SIZING_TYPE_20DB,
        E_SIZING_TYPE_ENGINEERING,
        E_SIZING_TYPE_AWS,
        eST_NOISE_METERING,
        eST_TCG,
        eST_ENVELOPE,
        eST_LINEAR_MAX,
        eST_DGS
    }
}
