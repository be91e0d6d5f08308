// Stand-in for UltrasoundFoundation, the maker's ultrasound library, which can't be had: a small working replacement.
namespace UltrasoundFoundation
{
    /// <summary>
    /// Which curve of a sizing curve to read.
    /// </summary>
    public enum CurveType
    {
        /// <summary>The distance gain sizing (DGS) curve.</summary>
        DistanceGainSizing,
    }
}
