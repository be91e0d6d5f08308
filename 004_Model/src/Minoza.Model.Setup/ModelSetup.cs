using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The model's setup: everything the model keeps of an inspection setup, as plain data that setup and data files
    /// hold (written and read through System.Xml.Serialization).
    /// </summary>
    public class ModelSetup
    {
        /// <summary>
        /// Gets or sets the version of the setup's layout, 1.0R24 for the setups written here.
        /// </summary>
        public Version Version { get; set; } = new Version { Major = 1, Minor = 0, Revision = 24 };

        /// <summary>
        /// Gets or sets the version of the setup's layout when the setup was first made; null when it is not known.
        /// </summary>
        public Version CreationVersion { get; set; }

        /// <summary>
        /// Gets or sets the A-scan display.
        /// </summary>
        public AscanSetup Ascan { get; set; } = new AscanSetup();

        /// <summary>
        /// Gets or sets the cursors.
        /// </summary>
        public CursorsSetup Cursors { get; set; } = new CursorsSetup();

        /// <summary>
        /// Gets or sets the general display.
        /// </summary>
        public GeneralDisplaySetup GeneralDisplay { get; set; } = new GeneralDisplaySetup();

        /// <summary>
        /// Gets or sets the hardware the setup was made on.
        /// </summary>
        public HardwareInformationSetup HardwareInformation { get; set; } = new HardwareInformationSetup();

        /// <summary>
        /// Gets or sets the application that wrote the setup.
        /// </summary>
        public SoftwareInformationSetup SoftwareInformation { get; set; } = new SoftwareInformationSetup();

        /// <summary>
        /// Gets or sets the groups.
        /// </summary>
        public GroupsSetup GroupSetups { get; set; } = new GroupsSetup();

        /// <summary>
        /// Gets or sets the alarms.
        /// </summary>
        public List<AlarmSetup> Alarms { get; set; } = new List<AlarmSetup>();

        /// <summary>
        /// Gets or sets the digital inputs.
        /// </summary>
        public List<DigitalInputSetup> DigitalInputs { get; set; } = new List<DigitalInputSetup>();

        /// <summary>
        /// Gets or sets the specimen.
        /// </summary>
        public SpecimenSetup Specimen { get; set; } = new SpecimenSetup();

        /// <summary>
        /// Gets or sets the encoder preset.
        /// </summary>
        public EncoderPresetSetup EncoderPresetSetup { get; set; } = new EncoderPresetSetup();

        /// <summary>
        /// Gets or sets the traceability parameters; null when there are none.
        /// </summary>
        public FileTraceabilitySetup FileTraceability { get; set; }

        /// <summary>
        /// Gets or sets the place the setup was made at; null when it is not known.
        /// </summary>
        public GeoCoordinateSetup GeoCoordinate { get; set; }

        /// <summary>
        /// Gets or sets the probe assemblies of the phased array technology.
        /// </summary>
        public PhasedArrayTechnologySetup PhasedArrayTechnologySetup { get; set; } = new PhasedArrayTechnologySetup();

        /// <summary>
        /// Gets or sets the probe assemblies of the conventional technology.
        /// </summary>
        public ConventionalTechnologySetup ConventionalTechnologySetup { get; set; } = new ConventionalTechnologySetup();

        /// <summary>
        /// Gets or sets the prefix of the names of the files saved.
        /// </summary>
        public string SaveFileName { get; set; }

        /// <summary>
        /// Makes a deep copy of the setup.
        /// </summary>
        public ModelSetup Clone()
        {
            var serializer = new XmlSerializer(typeof(ModelSetup));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;
                return (ModelSetup)serializer.Deserialize(stream);
            }
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return SetupEquality.AreEqual(this, obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return SetupEquality.GetHashCode(this);
        }
    }
}
