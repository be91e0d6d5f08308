using System.IO;
using System.Xml.Serialization;
using Minoza.Model.Setup;

namespace ModelSetupHistory.V1_0R24.Setup
{
    /// <summary>
    /// The model setup of version 1.0R24, the parts of it that legacy files are converted into. Version 1.0R24 is the
    /// layout of the current model setup, so its parts are the current ones.
    /// </summary>
    public class ModelSetup
    {
        /// <summary>
        /// Gets or sets the version of the setup's layout.
        /// </summary>
        public Version Version { get; set; } = new Version { Major = 1, Minor = 0, Revision = 24 };

        /// <summary>
        /// Gets or sets the A-scan display.
        /// </summary>
        public AscanSetup Ascan { get; set; } = new AscanSetup();

        /// <summary>
        /// Gets or sets the general display.
        /// </summary>
        public GeneralDisplaySetup GeneralDisplay { get; set; } = new GeneralDisplaySetup();

        /// <summary>
        /// Gets or sets the groups.
        /// </summary>
        public GroupsSetup GroupSetups { get; set; } = new GroupsSetup();

        /// <summary>
        /// Gets or sets the probe assemblies of the conventional technology.
        /// </summary>
        public ConventionalTechnologySetup ConventionalTechnologySetup { get; set; } = new ConventionalTechnologySetup();

        /// <summary>
        /// Gives the setup as XML.
        /// </summary>
        public override string ToString()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(ModelSetup)).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
