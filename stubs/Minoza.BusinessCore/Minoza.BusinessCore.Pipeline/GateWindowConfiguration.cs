// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Asks the pipeline for the gate windows (gate synchronization) of a context group.
    /// </summary>
    public class GateWindowConfiguration
    {
        private readonly List<ushort> _gateIds = new List<ushort>();

        /// <summary>Gets or sets the context group read.</summary>
        public SourceConfiguration Source { get; set; } = new SourceConfiguration();

        /// <summary>Gets or sets the identifier that tags the produced data.</summary>
        public int GroupDataID { get; set; }

        /// <summary>Gets or sets the correction applied to the gate positions.</summary>
        public UltrasoundPositionCorrectionType CorrectionType { get; set; }

        /// <summary>Gets the gates whose windows are produced; empty for all the gates.</summary>
        public IReadOnlyList<ushort> GateIds => _gateIds;

        /// <summary>
        /// Replaces the gates whose windows are produced.
        /// </summary>
        /// <param name="gateIds">The gates.</param>
        public void ReplaceGateIds(IReadOnlyList<ushort> gateIds)
        {
            _gateIds.Clear();
            _gateIds.AddRange(gateIds);
        }
    }
}
