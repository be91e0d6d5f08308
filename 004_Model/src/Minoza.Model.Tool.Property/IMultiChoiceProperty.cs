using System.ComponentModel;
using BaseUtil.Net.Collections;

namespace Minoza.Model.Tool.Property
{
    /// <summary>
    /// A choice of several values among the available ones.
    /// </summary>
    public interface IMultiChoiceProperty<T> : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the values selected.
        /// </summary>
        IObservableList<T> SelectedValues { get; }

        /// <summary>
        /// Gets the values that can be selected.
        /// </summary>
        IObservableReadOnlyList<T> AvailableValues { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the selection cannot be changed.
        /// </summary>
        bool IsReadOnly { get; set; }

        /// <summary>
        /// Selects all the available values.
        /// </summary>
        void SelectAll();

        /// <summary>
        /// Unselects all the values.
        /// </summary>
        void UnselectAll();
    }
}
