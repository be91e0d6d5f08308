// Stand-in for UltrasoundFoundation, the maker's ultrasound library, which can't be had: a small working replacement.
using BaseUtil.Net.Unit;

namespace UltrasoundFoundation.Unit
{
    /// <summary>
    /// The units of ultrasound times.
    /// </summary>
    public static class UltrasoundUnit
    {
        /// <summary>Microseconds.</summary>
        public const UnitType Microsecond = UnitType.Microsecond;

        /// <summary>Milliseconds.</summary>
        public const UnitType Millisecond = UnitType.Millisecond;
    }
}
