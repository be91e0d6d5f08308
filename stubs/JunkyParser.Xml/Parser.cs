// Stand-in for JunkyParser.Xml, the maker's XML reader and writer, which can't be had: a small working replacement on System.Xml.Serialization.
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace JunkyParser.Xml
{
    /// <summary>
    /// Writes objects into XML files and reads them back, through <see cref="XmlSerializer"/> (public read-write
    /// properties become elements).
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// Writes <paramref name="item"/> into the XML file <paramref name="filePath"/>, replacing it if it exists.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="item"/> is null.</exception>
        public static void Save(string filePath, object item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(filePath, settings))
            {
                new XmlSerializer(item.GetType()).Serialize(writer, item);
            }
        }

        /// <summary>
        /// Reads the XML file <paramref name="filePath"/> as a <typeparamref name="T"/>.
        /// </summary>
        /// <exception cref="InvalidDataException">The file does not hold a <typeparamref name="T"/>.</exception>
        public static T Load<T>(string filePath)
        {
            using (XmlReader reader = XmlReader.Create(filePath))
            {
                var serializer = new XmlSerializer(typeof(T));
                if (!serializer.CanDeserialize(reader))
                {
                    throw new InvalidDataException($"{filePath} does not hold a {typeof(T).Name}.");
                }

                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
