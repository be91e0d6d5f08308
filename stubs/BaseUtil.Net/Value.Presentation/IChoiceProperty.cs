// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A presented value chosen among available values.
    /// </summary>
    public interface IChoiceProperty<T> : IValueProperty<T>, IReadOnlyChoiceProperty<T>, IPresenterProperty
    {
        /// <summary>
        /// Chooses the first available value.
        /// </summary>
        void SelectFirst();

        /// <summary>
        /// Chooses the last available value.
        /// </summary>
        void SelectLast();

        /// <summary>
        /// Chooses the available value after the current one, if any.
        /// </summary>
        void SelectNext();

        /// <summary>
        /// Chooses the available value before the current one, if any.
        /// </summary>
        void SelectPrevious();
    }
}
