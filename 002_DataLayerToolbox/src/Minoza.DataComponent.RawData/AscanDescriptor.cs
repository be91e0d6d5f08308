using System.Runtime.InteropServices;

namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Describes one A-scan of a raw cycle: its context, its sample count and capacity, its time window and the
    /// amplitude range of its samples.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct AscanDescriptor
    {
        /// <summary>Context (beam) this A-scan belongs to.</summary>
        public uint ContextId;

        /// <summary>Samples actually acquired.</summary>
        public uint SampleQuantity;

        /// <summary>Samples reserved for this A-scan.</summary>
        public uint SampleCapacity;

        /// <summary>Start of the A-scan window, in seconds, relative to the gate reference.</summary>
        public float RelativeStart;

        /// <summary>End of the A-scan window, in seconds, relative to the gate reference.</summary>
        public float RelativeEnd;

        /// <summary>Amplitude value of the lowest sample.</summary>
        public float AmplitudeValueMin;

        /// <summary>Amplitude value of the highest sample.</summary>
        public float AmplitudeValueMax;

        /// <summary>Lowest sample value.</summary>
        public int AmplitudeSampleMin;

        /// <summary>Highest sample value.</summary>
        public int AmplitudeSampleMax;

        /// <summary>Gate the window is synchronized on.</summary>
        public ushort GateReference;

        /// <summary>Event of the reference gate the window is synchronized on.</summary>
        public GateEventType GateEventType;
    }
}
