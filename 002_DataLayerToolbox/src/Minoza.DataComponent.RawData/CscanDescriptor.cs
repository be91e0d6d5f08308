using System.Runtime.InteropServices;

namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Describes one C-scan (gate measurement) of a context in a raw cycle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CscanDescriptor
    {
        /// <summary>Context (beam) this C-scan belongs to.</summary>
        public uint ContextId;

        /// <summary>Gate measured.</summary>
        public uint GateId;

        /// <summary>Start of the gate, in seconds, relative to the gate reference.</summary>
        public float RelativeStart;

        /// <summary>End of the gate, in seconds, relative to the gate reference.</summary>
        public float RelativeEnd;

        /// <summary>Amplitude value of the lowest sample.</summary>
        public float AmplitudeValueMin;

        /// <summary>Amplitude value of the highest sample.</summary>
        public float AmplitudeValueMax;

        /// <summary>Lowest sample value.</summary>
        public int AmplitudeSampleMin;

        /// <summary>Highest sample value.</summary>
        public int AmplitudeSampleMax;

        /// <summary>Gate the gate is synchronized on.</summary>
        public ushort GateReference;

        /// <summary>Event of the reference gate the gate is synchronized on.</summary>
        public GateEventType SynchroGateEventType;
    }
}
