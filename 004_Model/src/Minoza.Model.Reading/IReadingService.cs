using System.Collections.Generic;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// The readings available to the current group, by measurement mode and by category.
    /// </summary>
    public interface IReadingService
    {
        /// <summary>
        /// Gets the definitions of the readings available, by measurement mode.
        /// </summary>
        IDictionary<MeasurementModeDefinition, IEnumerable<ReadingDefinition>> GetReadingDefinitionsByMeasurementMode();

        /// <summary>
        /// Gets the definitions of the readings available, by category.
        /// </summary>
        IDictionary<ReadingCategoryDefinition, IEnumerable<ReadingDefinition>> GetReadingDefinitionsByCategory();

        /// <summary>
        /// Gets the readings of a measurement mode.
        /// </summary>
        IEnumerable<ReadingType> GetReadingTypes(MeasurementMode measurementMode);
    }
}
