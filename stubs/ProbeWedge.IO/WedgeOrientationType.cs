// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// Which way a wedge faces, seen from the transducer.
    /// </summary>
    public enum WedgeOrientationType
    {
        /// <summary>The wedge faces the near side.</summary>
        Near,

        /// <summary>The wedge faces the far side.</summary>
        Far,
    }
}
