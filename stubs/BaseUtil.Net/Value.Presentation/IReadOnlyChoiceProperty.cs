// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A presented value taken among available values.
    /// </summary>
    public interface IReadOnlyChoiceProperty<T> : IReadOnlyValueProperty<T>
    {
        /// <summary>
        /// The values the value may take.
        /// </summary>
        IObservableReadOnlyList<T> AvailableValues { get; }

        /// <summary>
        /// Whether no value is available.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// The unit of the values.
        /// </summary>
        UnitType Unit { get; }
    }
}
