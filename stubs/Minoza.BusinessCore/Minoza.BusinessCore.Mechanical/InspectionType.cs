// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// How positions are obtained during an inspection.
    /// </summary>
    public enum InspectionType
    {
        /// <summary>
        /// Positions come from time, without encoders.
        /// </summary>
        Manual,

        /// <summary>
        /// Positions come from the encoders.
        /// </summary>
        Encoded
    }
}
