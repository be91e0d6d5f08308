// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// The kind of a conventional probe.
    /// </summary>
    public enum ConventionalProbeType
    {
        /// <summary>A normal (straight) beam transducer.</summary>
        NormalBeamTransducer,

        /// <summary>An angle beam transducer.</summary>
        AngleBeamTransducer,

        /// <summary>A dual element (pitch-catch) transducer.</summary>
        Dual,
    }
}
