/*
 * Public catalogue of readings. Measurement modes and reading categories are string keys listed in
 * collections. Each key maps to reading types and to a definition object, and each reading type
 * maps to a definition and a name. Two dictionary-returning methods are marked Obsolete, and their
 * messages name the key-based members that take their place.
 */
using System;
using System.Collections.Generic;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Reading
{
    public interface IReadingSource
    {
        /// <summary>
        /// Obsolete carries only a message, so callers still compile and get a warning, not an
        /// error.
        /// </summary>
        [Obsolete("use MeasurementModes/GetReadingsByMeasurementMode/GetMeasurementModeDefinition")]
        IDictionary<MeasurementModeDefinition, IEnumerable<ReadingDefinition>> GetReadingDefinitionsByMeasurementMode();

        [Obsolete("use ReadingCategories/GetReadingsByCategory/GetReadingCategoryDefinition")]
        IDictionary<ReadingCategoryDefinition, IEnumerable<ReadingDefinition>> GetReadingDefinitionsByCategory();

        ICollection<string> MeasurementModes { get; }

        ICollection<string> ReadingCategories { get; }

        ICollection<ReadingType> Readings { get; }

        ICollection<ReadingType> GetReadingsByMeasurementMode(string measurementMode);

        ICollection<ReadingType> GetReadingsByCategory(string readingCategory);

        MeasurementModeDefinition GetMeasurementModeDefinition(string measurementMode);

        ReadingCategoryDefinition GetReadingCategoryDefinition(string readingCategory);

        /// <summary>
        /// The thickness source is optional and defaults to null. The same holds for GetReadingName
        /// below.
        /// </summary>
        ReadingDefinition GetReadingDefinition(ReadingType reading, IThicknessSource thicknessSource = null);

        string GetReadingName(ReadingType reading, IThicknessSource thicknessSource = null);
    }
}
