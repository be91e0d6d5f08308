// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Shape of a conventional transducer element.
    /// </summary>
    public enum Shape
    {
        /// <summary>
        /// Round element.
        /// </summary>
        round,

        /// <summary>
        /// Rectangular element.
        /// </summary>
        rectangular
    }
}
