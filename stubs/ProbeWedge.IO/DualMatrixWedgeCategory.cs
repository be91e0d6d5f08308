// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// The category of a dual matrix wedge: how its two sound paths lie, or what it is made for.
    /// </summary>
    public enum DualMatrixWedgeCategory
    {
        /// <summary>Both sound paths lie in the incidence plane.</summary>
        BothPathsInPlane,

        /// <summary>Both sound paths leave the incidence plane.</summary>
        BothPathsOutOfPlane,

        /// <summary>The primary sound path leaves the incidence plane.</summary>
        PrimaryPathOutOfPlane,

        /// <summary>The secondary sound path leaves the incidence plane.</summary>
        SecondaryPathOutOfPlane,

        /// <summary>A straight beam wedge.</summary>
        StraightBeam,

        /// <summary>An omnidirectional wedge.</summary>
        Omni,

        /// <summary>A wedge for metal inspection.</summary>
        Metal,
    }
}
