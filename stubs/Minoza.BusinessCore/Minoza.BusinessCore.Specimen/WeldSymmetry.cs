// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Whether both sides of a weld bevel are alike.
    /// </summary>
    public enum WeldSymmetry
    {
        /// <summary>
        /// Both sides are beveled alike.
        /// </summary>
        Symmetric,

        /// <summary>
        /// The left side is straight, only the right side is beveled.
        /// </summary>
        StraightLeft,

        /// <summary>
        /// The right side is straight, only the left side is beveled.
        /// </summary>
        StraightRight
    }
}
