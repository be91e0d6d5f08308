// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Axis of a phased array element layout.
    /// </summary>
    public enum PhasedArrayAxisLayoutType
    {
        /// <summary>
        /// Primary axis.
        /// </summary>
        Primary,

        /// <summary>
        /// Secondary axis.
        /// </summary>
        Secondary
    }
}
