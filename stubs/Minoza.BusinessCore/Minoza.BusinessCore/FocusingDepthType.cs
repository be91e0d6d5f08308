// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// How a focal depth is measured.
    /// </summary>
    public enum FocusingDepthType
    {
        /// <summary>Along the half path.</summary>
        HalfPath,

        /// <summary>In true depth.</summary>
        TrueDepth,

        /// <summary>On a projection plane.</summary>
        Projection,

        /// <summary>On a focal plane.</summary>
        FocalPlane
    }
}
