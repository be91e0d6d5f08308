// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// Where a gate lies in the A-scans of a cycle.
    /// </summary>
    public sealed class GateWindowData : IGateWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GateWindowData"/> class.
        /// </summary>
        /// <param name="groupDataId">The identifier that tags the data.</param>
        /// <param name="gate">The gate.</param>
        /// <param name="layout">The layout of its group.</param>
        public GateWindowData(int groupDataId, GateLayout gate, GroupLayout layout)
        {
            GroupDataId = groupDataId;
            GateId = gate.Id;
            GateStart = (float)layout.ToHalfPath(gate.Start);
            GateRange = (float)layout.ToHalfPath(gate.Range);
            AbsoluteGateStart = (float)gate.Start;
            AbsoluteGateRange = (float)gate.Range;
        }

        /// <inheritdoc />
        public ushort GateId { get; }

        /// <inheritdoc />
        public int GroupDataId { get; }

        /// <inheritdoc />
        public float GateStart { get; }

        /// <inheritdoc />
        public float GateRange { get; }

        /// <inheritdoc />
        public float AbsoluteGateStart { get; }

        /// <inheritdoc />
        public float AbsoluteGateRange { get; }
    }
}
