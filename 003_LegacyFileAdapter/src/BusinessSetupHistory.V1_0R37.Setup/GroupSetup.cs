using System.Collections.Generic;
using BusinessSetupHistory.V1_0R37.Setup.Enums;

namespace BusinessSetupHistory.V1_0R37.Setup
{
    /// <summary>
    /// A group of the business setup of version 1.0R37.
    /// </summary>
    public class GroupSetup
    {
        /// <summary>
        /// Gets or sets the technology.
        /// </summary>
        public Technology Technology { get; set; }

        /// <summary>
        /// Gets or sets the inspection technique.
        /// </summary>
        public InspectionTechnique InspectionTechnique { get; set; }

        /// <summary>
        /// Gets or sets the sizing type.
        /// </summary>
        public SizingType SizingType { get; set; }

        /// <summary>
        /// Gets or sets the type of the DAC curves.
        /// </summary>
        public CurveType CurveType { get; set; }

        /// <summary>
        /// Gets or sets how the DAC/TCG curves depend on each other.
        /// </summary>
        public CurveFamilyType CurveFamilyType { get; set; }

        /// <summary>
        /// Gets or sets the gates.
        /// </summary>
        public List<GateSetup> Gates { get; set; } = new List<GateSetup>();
    }
}
