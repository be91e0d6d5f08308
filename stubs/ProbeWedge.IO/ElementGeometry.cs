// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// The shape of the element of a conventional transducer.
    /// </summary>
    public enum ElementGeometry
    {
        /// <summary>A round element, given by its diameter.</summary>
        Round,

        /// <summary>A rectangular element, given by its two side lengths.</summary>
        Rectangular,
    }
}
