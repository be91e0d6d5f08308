// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Asks the pipeline for the total focusing method end view (volumetric polylines) of groups.
    /// </summary>
    public class TotalFocusingMethodEndScanDataConfiguration
    {
        /// <summary>Gets the context groups read.</summary>
        public List<uint> SourceContextGroups { get; } = new List<uint>();

        /// <summary>Gets or sets the identifier that tags the produced data.</summary>
        public int GroupDataID { get; set; }

        /// <summary>
        /// Gets or sets the GPU destination of the data, if any (an IGpuDestination of the display); the stand-in has no GPU and
        /// only keeps it.
        /// </summary>
        public Minoza.DataComponent.IGpuDestination Gpu { get; set; }
    }
}
