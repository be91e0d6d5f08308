// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// Which peak a gate keeps.
    /// </summary>
    public enum GatePeakType
    {
        /// <summary>The first peak over the threshold.</summary>
        FirstPeak,

        /// <summary>The strongest peak in the gate.</summary>
        StrongestPeak
    }
}
