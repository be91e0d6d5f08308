// Stand-in for UltrasoundFoundation, the maker's ultrasound library, which can't be had: a small working replacement.
namespace UltrasoundFoundation
{
    /// <summary>
    /// The outcome of reading a sizing curve at a position.
    /// </summary>
    public enum SizingCurveInterpolationResult
    {
        /// <summary>The curve gave an amplitude at the position.</summary>
        Success,

        /// <summary>The position is outside the curve's points: no amplitude.</summary>
        OutOfRange,
    }
}
