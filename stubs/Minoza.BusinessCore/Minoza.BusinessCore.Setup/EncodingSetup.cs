// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Setup.Enums;

namespace Minoza.BusinessCore.Setup
{
    /// <summary>
    /// The encoding part of the engine's setup.
    /// </summary>
    public class EncodingSetup
    {
        /// <summary>
        /// Gets or sets the inspection type.
        /// </summary>
        public InspectionType InspectionType { get; set; }

        /// <summary>
        /// Gets or sets the encoders of the inspection axes, the scan axis first.
        /// </summary>
        public List<InspectionEncoderSetup> InspectionEncoderSetups { get; set; } = new List<InspectionEncoderSetup>();
    }
}
