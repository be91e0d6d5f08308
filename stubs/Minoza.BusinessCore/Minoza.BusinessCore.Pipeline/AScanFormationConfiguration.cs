// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Asks the pipeline for the A-scans of all the contexts of groups (a formation, as drawn in an S-scan).
    /// </summary>
    public class AScanFormationConfiguration
    {
        /// <summary>Gets or sets the correction applied to the A-scan positions.</summary>
        public UltrasoundPositionCorrectionLevel PositionCorrectionLevel { get; set; }

        /// <summary>Gets or sets the largest number of volumetric legs per A-scan.</summary>
        public int MaximumVolumetricLegsCount { get; set; } = int.MaxValue;

        /// <summary>Gets the context groups read.</summary>
        public List<uint> SourceContextGroups { get; } = new List<uint>();

        /// <summary>Gets or sets the identifier that tags the produced data.</summary>
        public uint GroupDataID { get; set; }

        /// <summary>
        /// Gets or sets the GPU destination of the data, if any (an IGpuDestination of the display); the stand-in has no GPU and
        /// only keeps it.
        /// </summary>
        public Minoza.DataComponent.IGpuDestination Gpu { get; set; }
    }
}
