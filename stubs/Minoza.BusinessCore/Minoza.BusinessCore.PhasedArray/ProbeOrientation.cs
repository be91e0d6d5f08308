// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Orientation of a phased array probe on its wedge.
    /// </summary>
    public enum ProbeOrientation
    {
        /// <summary>
        /// First element near the wedge front.
        /// </summary>
        Near,

        /// <summary>
        /// First element far from the wedge front.
        /// </summary>
        Far,

        /// <summary>
        /// Probe used on a wire.
        /// </summary>
        Wire,

        /// <summary>
        /// First element at the top of the views: the first element near the wedge front.
        /// </summary>
        FirstElementAtTop = Near,

        /// <summary>
        /// First element at the bottom of the views: the first element far from the wedge front.
        /// </summary>
        FirstElementAtBottom = Far
    }
}
