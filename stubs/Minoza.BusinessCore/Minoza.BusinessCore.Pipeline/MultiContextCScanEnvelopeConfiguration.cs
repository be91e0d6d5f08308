// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Asks the pipeline for the envelope of a gate datum over the contexts of groups (amplitude or distance per context).
    /// </summary>
    public class MultiContextCScanEnvelopeConfiguration
    {
        private MultiContextCScanEnvelopeConfiguration(IEnumerable<uint> sourceContextGroups, IEnumerable<uint> contextIds, ushort gateId,
            bool isSynchronized, CScanDataKind kind, bool isHalfPath, GateEventType? gateEventType)
        {
            SourceContextGroups = new List<uint>(sourceContextGroups);
            ContextIds = new List<uint>(contextIds);
            GateId = gateId;
            IsSynchronized = isSynchronized;
            Kind = kind;
            IsHalfPath = isHalfPath;
            GateEventType = gateEventType;
        }

        /// <summary>Gets the context groups read.</summary>
        public IReadOnlyList<uint> SourceContextGroups { get; }

        /// <summary>Gets the contexts of the envelope; empty for all the contexts.</summary>
        public IReadOnlyList<uint> ContextIds { get; }

        /// <summary>Gets the gate read.</summary>
        public ushort GateId { get; }

        /// <summary>Gets whether the A-scans are synchronized on the gate.</summary>
        public bool IsSynchronized { get; }

        /// <summary>Gets what the envelope measures.</summary>
        public CScanDataKind Kind { get; }

        /// <summary>Gets whether a distance is the half path (otherwise the true depth).</summary>
        public bool IsHalfPath { get; }

        /// <summary>Gets the gate event read, if any.</summary>
        public GateEventType? GateEventType { get; }

        /// <summary>Gets or sets the identifier that tags the produced data.</summary>
        public int GroupDataID { get; set; }

        /// <summary>Gets how many times the envelope was cleared.</summary>
        public int ClearCount { get; private set; }

        /// <summary>
        /// Restarts the envelope from the next cycle.
        /// </summary>
        public void ClearEnvelope()
        {
            ClearCount++;
        }

        /// <summary>
        /// Creates the envelope configurations.
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Creates an envelope of the gate amplitude.
            /// </summary>
            /// <param name="sourceContextGroups">The context groups read.</param>
            /// <param name="contextIds">The contexts of the envelope.</param>
            /// <param name="gateId">The gate.</param>
            /// <param name="isSynchronized">Whether the A-scans are synchronized on the gate.</param>
            /// <returns>The configuration.</returns>
            public static MultiContextCScanEnvelopeConfiguration CreateForAmplitude(IEnumerable<uint> sourceContextGroups, IEnumerable<uint> contextIds,
                ushort gateId, bool isSynchronized)
            {
                return new MultiContextCScanEnvelopeConfiguration(sourceContextGroups, contextIds, gateId, isSynchronized, CScanDataKind.GateAmplitude,
                    false, null);
            }

            /// <summary>
            /// Creates an envelope of the true depth of a gate event.
            /// </summary>
            /// <param name="sourceContextGroups">The context groups read.</param>
            /// <param name="contextIds">The contexts of the envelope.</param>
            /// <param name="gateId">The gate.</param>
            /// <param name="isSynchronized">Whether the A-scans are synchronized on the gate.</param>
            /// <param name="gateEventType">The gate event, if any.</param>
            /// <returns>The configuration.</returns>
            public static MultiContextCScanEnvelopeConfiguration CreateForTrueDepthDistance(IEnumerable<uint> sourceContextGroups, IEnumerable<uint> contextIds,
                ushort gateId, bool isSynchronized, GateEventType? gateEventType)
            {
                return new MultiContextCScanEnvelopeConfiguration(sourceContextGroups, contextIds, gateId, isSynchronized, CScanDataKind.GatePosition,
                    false, gateEventType);
            }

            /// <summary>
            /// Creates an envelope of the half path distance of a gate event.
            /// </summary>
            /// <param name="sourceContextGroups">The context groups read.</param>
            /// <param name="contextIds">The contexts of the envelope.</param>
            /// <param name="gateId">The gate.</param>
            /// <param name="isSynchronized">Whether the A-scans are synchronized on the gate.</param>
            /// <param name="gateEventType">The gate event, if any.</param>
            /// <returns>The configuration.</returns>
            public static MultiContextCScanEnvelopeConfiguration CreateForHalfPathDistance(IEnumerable<uint> sourceContextGroups, IEnumerable<uint> contextIds,
                ushort gateId, bool isSynchronized, GateEventType? gateEventType)
            {
                return new MultiContextCScanEnvelopeConfiguration(sourceContextGroups, contextIds, gateId, isSynchronized, CScanDataKind.GatePosition,
                    true, gateEventType);
            }
        }
    }
}
