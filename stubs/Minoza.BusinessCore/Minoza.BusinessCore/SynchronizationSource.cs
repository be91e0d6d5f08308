// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// What a gate or an A-scan is synchronized on: the main bang or an event of a gate.
    /// </summary>
    public sealed class SynchronizationSource : IEquatable<SynchronizationSource>
    {
        private SynchronizationSource(uint? gateId, GateEventType gateEvent)
        {
            GateId = gateId;
            GateEvent = gateEvent;
        }

        /// <summary>Gets the gate synchronized on, or null for the main bang.</summary>
        public uint? GateId { get; }

        /// <summary>Gets the event of the gate synchronized on.</summary>
        public GateEventType GateEvent { get; }

        /// <summary>Gets whether the source is the main bang.</summary>
        public bool IsMainBang => GateId == null;

        /// <summary>Creates the main bang source.</summary>
        public static SynchronizationSource CreateMainBang()
        {
            return new SynchronizationSource(null, default(GateEventType));
        }

        /// <summary>Creates the source of an event of a gate.</summary>
        public static SynchronizationSource CreateGate(uint gateId, GateEventType gateEvent)
        {
            return new SynchronizationSource(gateId, gateEvent);
        }

        /// <summary>Tells whether two sources are the same.</summary>
        public bool Equals(SynchronizationSource other)
        {
            return other != null && GateId == other.GateId && (IsMainBang || GateEvent == other.GateEvent);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as SynchronizationSource);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return IsMainBang ? -1 : (int)GateId.Value * 31 + (int)GateEvent;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return IsMainBang ? "MainBang" : "Gate" + GateId + " " + GateEvent;
        }
    }
}
