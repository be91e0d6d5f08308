// Stand-in for Minoza.SetupHistoryConverter, the maker's converter of setups between the versions of their history,
// which can't be had.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Minoza.SetupHistoryConverter
{
    /// <summary>
    /// Converts a setup of an earlier version into a setup of a later one: through the converters of the versions in
    /// between, then member by member of the same name (the setups are plain XmlSerializer data).
    /// </summary>
    public static class ReflectionConverter
    {
        /// <summary>
        /// Converts <paramref name="source"/> into a new instance of <paramref name="destinationType"/>.
        /// </summary>
        /// <param name="sourceType">The type of the setup to convert.</param>
        /// <param name="destinationType">The type of the setup to make.</param>
        /// <param name="source">The setup to convert.</param>
        /// <param name="converters">The converters of the versions, by the type they convert from: each gives the setup
        /// of the next version.</param>
        public static object Convert(Type sourceType, Type destinationType, object source,
                                     IReadOnlyDictionary<Type, Func<object, object>> converters)
        {
            object value = source;
            Type type = sourceType;
            while (type != destinationType && converters.TryGetValue(type, out Func<object, object> converter))
            {
                value = converter(value);
                type = value.GetType();
            }

            if (type == destinationType)
            {
                return value;
            }

            using (var writer = new StringWriter())
            {
                new XmlSerializer(type).Serialize(writer, value);
                return new XmlSerializer(destinationType).Deserialize(new StringReader(writer.ToString()));
            }
        }
    }
}
