// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// The kind of a phased array probe.
    /// </summary>
    public enum PhasedArrayProbeType
    {
        /// <summary>A contact probe.</summary>
        Contact,

        /// <summary>A zero degree (straight beam) probe.</summary>
        ZeroDegree,

        /// <summary>A probe for tire structures.</summary>
        TireStructure,

        /// <summary>A matrix probe.</summary>
        Matrix,

        /// <summary>A water coupled (immersion) probe.</summary>
        Aquacoupling,
    }
}
