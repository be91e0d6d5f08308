using System.Collections.Generic;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// Sets the readings of the current group's reading lists.
    /// </summary>
    public interface IReadingsSetter
    {
        /// <summary>
        /// Sets one reading of a list.
        /// </summary>
        void SetCurrentReading(ReadingType readingType, int listIndex, int readingIndex);

        /// <summary>
        /// Sets all the reading lists.
        /// </summary>
        void SetCurrentReadings(IReadOnlyList<IReadOnlyList<ReadingType>> readings);
    }
}
