// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// A position in the plane of a formation corrected with the refracted angle (surface, depth), in metres.
    /// </summary>
    public struct AngleCorrectedPosition
    {
        /// <summary>Gets or sets the position along the surface.</summary>
        public float Surface { get; set; }

        /// <summary>Gets or sets the depth.</summary>
        public float Depth { get; set; }
    }
}
