using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// The readings of the current group: the lists, the selection, what sets them and the catalogue service.
    /// </summary>
    public interface IReadingsSettings
    {
        /// <summary>
        /// Gets what sets the readings.
        /// </summary>
        IReadingsSetter ReadingsSetter { get; }

        /// <summary>
        /// Gets the reading service.
        /// </summary>
        IReadingService ReadingService { get; }

        /// <summary>
        /// Gets the readings shown, one list per reading list.
        /// </summary>
        IChoiceProperty<IObservableReadOnlyList<IReading>> SelectedReadings { get; }

        /// <summary>
        /// Gets the selection of the reading list shown.
        /// </summary>
        IReadingSelection ReadingSelection { get; }

        /// <summary>
        /// Gets a reading shown.
        /// </summary>
        IReading GetReading(ReadingType readingType);
    }
}
