// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// The little a view needs to show a number: value, unit and digits.
    /// </summary>
    public interface ISkinnyNumericProperty<T> : IReadOnlyValueProperty<T>
    {
        /// <summary>
        /// The unit the value is presented in.
        /// </summary>
        UnitType Unit { get; }

        /// <summary>
        /// The number of decimal digits shown.
        /// </summary>
        int DecimalDigits { get; }
    }
}
