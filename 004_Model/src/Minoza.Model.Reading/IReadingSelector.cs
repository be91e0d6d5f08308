using System;
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// The reading lists of a group and the list selected.
    /// </summary>
    public interface IReadingSelector : IDisposable
    {
        /// <summary>
        /// Gets the reading lists, the selected one being the value.
        /// </summary>
        IChoiceProperty<IObservableReadOnlyList<IChoiceProperty<ReadingType>>> ReadingSelection { get; }

        /// <summary>
        /// Sets the reading lists and selects one.
        /// </summary>
        void SetReadingSelection(IReadOnlyList<IReadOnlyList<ReadingType>> readings, int selectedIndex = 0);

        /// <summary>
        /// Selects a reading list.
        /// </summary>
        void SetReadingListsIndex(int readingListsIndex);
    }
}
