/*
 * Reads a catalogue of readings once from an XML stream and turns each Reading element into an
 * entry holding its definition, measurement modes, category and display name. Every later query
 * filters that in-memory list. The parameterless constructor reads the embedded resource named
 * after the namespace plus ".Readings.xml". Mode and category lists are rebuilt, without
 * duplicates, on each call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// The reading catalogue, read from the catalogue file that ships with the library (Readings.xml, embedded):
    /// each reading's measurement modes, category, decimal digits, colour and name.
    /// </summary>
    public sealed class ReadingSource : IReadingSource
    {
        private readonly List<Entry> _entries;

        /// <summary>
        /// Reads the catalogue that ships with the library.
        /// </summary>
        public ReadingSource()
            : this(typeof(ReadingSource).Assembly.GetManifestResourceStream(typeof(ReadingSource).Namespace + ".Readings.xml"))
        {
        }

        /// <summary>
        /// Reads a catalogue from <paramref name="catalogue"/>.
        /// </summary>
        /// <param name="catalogue">The catalogue, in the format of Readings.xml.</param>
        public ReadingSource(Stream catalogue)
        {
            // Disposing the stream after loading means the caller hands over ownership of it. Only
            // the parsed entries are kept.
            using (catalogue)
            {
                // Entries keep document order. If a reading type appears twice, Readings lists
                // both and Find returns the first. One bad element fails the whole load.
                _entries = XDocument.Load(catalogue).Root.Elements("Reading").Select(Entry.Read).ToList();
            }
        }

        /// <summary>
        /// Modes are flattened across entries and deduplicated in first-seen order. A new list is
        /// returned each call, so changing it has no effect here.
        /// </summary>
        public ICollection<string> MeasurementModes => _entries.SelectMany(e => e.Modes).Distinct().ToList();

        public ICollection<string> ReadingCategories => _entries.Select(e => e.Category).Distinct().ToList();

        public ICollection<ReadingType> Readings => _entries.Select(e => e.Definition.Type).ToList();

        public IDictionary<MeasurementModeDefinition, IEnumerable<ReadingDefinition>> GetReadingDefinitionsByMeasurementMode()
        {
            // Each value is a lazy query over the entries, run when enumerated. A new key object
            // is built on every call.
            return MeasurementModes.ToDictionary(mode => new MeasurementModeDefinition(mode),
                                                 mode => _entries.Where(e => e.Modes.Contains(mode)).Select(e => e.Definition));
        }

        public IDictionary<ReadingCategoryDefinition, IEnumerable<ReadingDefinition>> GetReadingDefinitionsByCategory()
        {
            // A missing category attribute gives a null category, which makes the
            // ReadingCategoryDefinition constructor throw.
            return ReadingCategories.ToDictionary(category => new ReadingCategoryDefinition(category),
                                                  category => _entries.Where(e => e.Category == category).Select(e => e.Definition));
        }

        public ICollection<ReadingType> GetReadingsByMeasurementMode(string measurementMode)
        {
            return _entries.Where(e => e.Modes.Contains(measurementMode)).Select(e => e.Definition.Type).ToList();
        }

        public ICollection<ReadingType> GetReadingsByCategory(string readingCategory)
        {
            return _entries.Where(e => e.Category == readingCategory).Select(e => e.Definition.Type).ToList();
        }

        public MeasurementModeDefinition GetMeasurementModeDefinition(string measurementMode)
        {
            // Returns null for a mode that no entry lists.
            return MeasurementModes.Contains(measurementMode) ? new MeasurementModeDefinition(measurementMode) : null;
        }

        public ReadingCategoryDefinition GetReadingCategoryDefinition(string readingCategory)
        {
            return ReadingCategories.Contains(readingCategory) ? new ReadingCategoryDefinition(readingCategory) : null;
        }

        public ReadingDefinition GetReadingDefinition(ReadingType reading, IThicknessSource thicknessSource = null)
        {
            return Find(reading)?.Definition;
        }

        public string GetReadingName(ReadingType reading, IThicknessSource thicknessSource = null)
        {
            // Falls back to the enum name when the reading is not in the catalogue or has no name
            // attribute.
            return Find(reading)?.Name ?? reading.ToString();
        }

        private Entry Find(ReadingType reading)
        {
            return _entries.FirstOrDefault(e => e.Definition.Type == reading);
        }

        private sealed class Entry
        {
            public ReadingDefinition Definition;
            public string[] Modes;
            public string Category;
            public string Name;

            public static Entry Read(XElement element)
            {
                // The colour attribute is a hex ARGB value. For example, "FF00FF00" gives alpha
                // 0xFF, red 0x00, green 0xFF, blue 0x00.
                var argb = uint.Parse((string)element.Attribute("color"), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                var color = Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
                // Enum.Parse is case-sensitive and throws for a name that ReadingType does not
                // define.
                var type = (ReadingType)Enum.Parse(typeof(ReadingType), (string)element.Attribute("type"));
                // Modes are space-separated, and repeated spaces are dropped, so "A  B" gives
                // ["A", "B"]. The modes attribute is required: without it, Split is called on null
                // and throws.
                return new Entry
                {
                    Definition = new ReadingDefinition(type, (uint)element.Attribute("digits"), color),
                    Modes = ((string)element.Attribute("modes")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
                    Category = (string)element.Attribute("category"),
                    Name = (string)element.Attribute("name")
                };
            }
        }
    }
}
