using System.IO;
using System.Xml.Serialization;

namespace Minoza.Model.File
{
    /// <summary>
    /// The settings kept on the instrument between sessions, in an XML file under a folder the host gives.
    /// </summary>
    public sealed class LocalSettings : ILocalSettings
    {
        private const string FileName = "LocalSettings.xml";
        private readonly string _path;

        /// <summary>
        /// Reads the settings kept in <paramref name="folder"/>, or starts with the defaults when there are none.
        /// </summary>
        /// <param name="folder">The folder the settings are kept in.</param>
        public LocalSettings(string folder)
        {
            _path = Path.Combine(folder, FileName);
            ProbeAutoDetect = true;
            if (System.IO.File.Exists(_path))
            {
                using (var reader = new StreamReader(_path))
                {
                    var saved = (Values)new XmlSerializer(typeof(Values)).Deserialize(reader);
                    IsGeoLocationEnabled = saved.IsGeoLocationEnabled;
                    LastTraceabilityForm = saved.LastTraceabilityForm;
                    ProbeAutoDetect = saved.ProbeAutoDetect;
                }
            }
        }

        public bool IsGeoLocationEnabled { get; set; }

        public string LastTraceabilityForm { get; set; }

        public bool ProbeAutoDetect { get; set; }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            using (var writer = new StreamWriter(_path))
            {
                new XmlSerializer(typeof(Values)).Serialize(writer, new Values
                {
                    IsGeoLocationEnabled = IsGeoLocationEnabled,
                    LastTraceabilityForm = LastTraceabilityForm,
                    ProbeAutoDetect = ProbeAutoDetect
                });
            }
        }

        /// <summary>
        /// The settings as they are written.
        /// </summary>
        public sealed class Values
        {
            /// <summary>Whether the geographic location is on.</summary>
            public bool IsGeoLocationEnabled { get; set; }

            /// <summary>The last traceability form file used.</summary>
            public string LastTraceabilityForm { get; set; }

            /// <summary>Whether the probes are detected when plugged.</summary>
            public bool ProbeAutoDetect { get; set; }
        }
    }
}
