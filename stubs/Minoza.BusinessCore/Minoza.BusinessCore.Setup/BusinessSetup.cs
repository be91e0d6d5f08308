// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Setup.DataArea;

namespace Minoza.BusinessCore.Setup
{
    /// <summary>
    /// The engine's setup: plain data that the engine extracts from its settings and applies back, and that setup
    /// and data files hold (written and read through System.Xml.Serialization).
    /// </summary>
    public class BusinessSetup
    {
        /// <summary>
        /// Gets or sets the version of the setup's layout, "1.0R37" for the setups written here.
        /// </summary>
        public string Version { get; set; } = "1.0R37";

        /// <summary>
        /// Gets or sets the encoding: the inspection type and the encoders of the inspection axes.
        /// </summary>
        public EncodingSetup EncodingSetup { get; set; } = new EncodingSetup();

        /// <summary>
        /// Gets or sets the data area: the limits and resolutions of the scan and index axes.
        /// </summary>
        public DataAreaSetup DataAreaSetup { get; set; } = new DataAreaSetup();
    }
}
