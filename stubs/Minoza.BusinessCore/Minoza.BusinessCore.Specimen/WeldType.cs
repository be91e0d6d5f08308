// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// The bevel of a weld.
    /// </summary>
    public enum WeldType
    {
        /// <summary>
        /// A single V bevel, open on the upper surface.
        /// </summary>
        VShape,

        /// <summary>
        /// A double V bevel, open on both surfaces.
        /// </summary>
        XShape
    }
}
