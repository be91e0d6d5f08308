// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The limits of a value.
    /// </summary>
    public struct Limits
    {
        /// <summary>Gets or sets the minimum.</summary>
        public double Minimum { get; set; }

        /// <summary>Gets or sets the maximum.</summary>
        public double Maximum { get; set; }
    }
}
