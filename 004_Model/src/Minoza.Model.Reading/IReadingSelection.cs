using System.ComponentModel;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// The selection of the reading list shown.
    /// </summary>
    public interface IReadingSelection
    {
        /// <summary>
        /// Raised when the selected readings changed.
        /// </summary>
        event PropertyChangedEventHandler CurrentReadingSelectionChanged;

        /// <summary>
        /// Gets the index of the reading list shown.
        /// </summary>
        INumericProperty<int> CurrentReadingListIndex { get; }
    }
}
