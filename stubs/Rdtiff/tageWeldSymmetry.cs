// Stand-in for the legacy RDTIFF file library (device side), which can't be had: an enumeration of its native header,
// with only the values 003 names. Their numbers in the native header are unknown: here they follow one another from 0.
namespace Rdtiff
{
    /// <summary>
    /// The legacy weld symmetries.
    /// </summary>
    public enum tageWeldSymmetry
    {
        eWeldSymmetryNone,
        eWeldSymmetrySymmetric,
        eWeldSymmetryAsymmetric
    }
}
