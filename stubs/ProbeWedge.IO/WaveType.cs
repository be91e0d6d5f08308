// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// The wave type of the sound in a wedge.
    /// </summary>
    public enum WaveType
    {
        /// <summary>Longitudinal (compression) wave.</summary>
        Longitudinal,

        /// <summary>Shear (transverse) wave.</summary>
        Shear,
    }
}
