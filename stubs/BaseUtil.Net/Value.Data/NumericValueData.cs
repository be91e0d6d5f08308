// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Data
{
    /// <summary>
    /// A number with its unit, passed around as plain data.
    /// </summary>
    public struct NumericValueData<T>
    {
        /// <summary>
        /// Creates the data.
        /// </summary>
        public NumericValueData(T value, UnitType unit)
        {
            Value = value;
            Unit = unit;
        }

        /// <summary>
        /// The number.
        /// </summary>
        public T Value { get; }

        /// <summary>
        /// The unit of <see cref="Value"/>.
        /// </summary>
        public UnitType Unit { get; }

        /// <summary>
        /// The number and its unit.
        /// </summary>
        public override string ToString()
        {
            return $"{Value} {Unit}";
        }
    }
}
