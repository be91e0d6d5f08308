// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// How one C-scan datum of a single context configuration is computed.
    /// </summary>
    public class CScanDataConfiguration
    {
        /// <summary>Gets or sets what the datum measures.</summary>
        public CScanDataKind Kind { get; set; }

        /// <summary>Gets or sets the gate read (the second gate of a thickness).</summary>
        public ushort GateId { get; set; }

        /// <summary>Gets or sets the gate event read (of the second gate of a thickness).</summary>
        public GateEventType GateEventType { get; set; }

        /// <summary>Gets or sets the first gate of a thickness.</summary>
        public ushort FirstGateId { get; set; }

        /// <summary>Gets or sets the event of the first gate of a thickness.</summary>
        public GateEventType FirstGateEventType { get; set; }

        /// <summary>Gets or sets the correction applied to a position.</summary>
        public UltrasoundPositionCorrectionType CorrectionType { get; set; }

        /// <summary>Gets or sets the signal polarity of an amplitude gate.</summary>
        public Enum SignalPolarity { get; set; }

        /// <summary>Gets or sets whether the datum keeps the minimum thickness.</summary>
        public bool IsMinimumThickness { get; set; }

        /// <summary>Gets or sets whether the minimum thickness is kept in the cursors zone only.</summary>
        public bool IsInZone { get; set; }
    }
}
