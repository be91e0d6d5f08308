using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Minoza.BusinessCore.Setup;
using Minoza.BusinessCore.Setup.DataArea;

namespace BusinessSetupHistory.V1_0R37.Setup
{
    /// <summary>
    /// The engine's business setup of version 1.0R37, the parts of it that legacy files are converted into. Version
    /// 1.0R37 is the layout of the current business setup: its encoding and data area are the current ones.
    /// </summary>
    public class BusinessSetup
    {
        /// <summary>
        /// Gets or sets the version of the setup's layout.
        /// </summary>
        public string Version { get; set; } = "1.0R37";

        /// <summary>
        /// Gets or sets the encoding: the encoders of the inspection axes.
        /// </summary>
        public EncodingSetup EncodingSetup { get; set; } = new EncodingSetup();

        /// <summary>
        /// Gets or sets the data area: the limits and resolutions of the scan and index axes, in metres.
        /// </summary>
        public DataAreaSetup DataAreaSetup { get; set; } = new DataAreaSetup();

        /// <summary>
        /// Gets or sets the groups. The engine stand-in's current business setup holds no groups: the groups stay here.
        /// </summary>
        public List<GroupSetup> GroupSetups { get; set; } = new List<GroupSetup>();

        /// <summary>
        /// Gives the setup as XML.
        /// </summary>
        public override string ToString()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(BusinessSetup)).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
