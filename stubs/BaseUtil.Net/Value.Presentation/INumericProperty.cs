// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A presented number that can be set, stepped and shown in another unit.
    /// </summary>
    public interface INumericProperty<T> : IValueProperty<T>, IReadOnlyNumericProperty<T>
    {
        /// <summary>
        /// The unit the value is presented in; setting it converts the presented value.
        /// </summary>
        new UnitType Unit { get; set; }

        /// <summary>
        /// The step used to increment or decrement the value.
        /// </summary>
        new T Increment { get; set; }

        /// <summary>
        /// The choice of the step among the increments.
        /// </summary>
        new IChoiceProperty<T> IncrementsChoice { get; }

        /// <summary>
        /// Adds <paramref name="delta"/> steps to the value, stopping at the limits.
        /// </summary>
        void IncrementValue(int delta = 1);

        /// <summary>
        /// Removes <paramref name="delta"/> steps from the value, stopping at the limits.
        /// </summary>
        void DecrementValue(int delta = 1);
    }
}
