// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using BaseUtil.Net.Collections;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// An observable value taken among available values.
    /// </summary>
    public interface IChoiceValue<T> : IObservableValue<T>
    {
        /// <summary>
        /// The values the value may take.
        /// </summary>
        IObservableReadOnlyList<T> AvailableValues { get; }

        /// <summary>
        /// Whether no value is available.
        /// </summary>
        bool IsEmpty { get; }
    }
}
