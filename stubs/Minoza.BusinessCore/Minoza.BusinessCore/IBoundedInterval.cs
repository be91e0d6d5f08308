// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// An interval whose bounds are values.
    /// </summary>
    public interface IBoundedInterval
    {
        /// <summary>Gets the lower bound.</summary>
        IBoundedValue<double> Minimum { get; }

        /// <summary>Gets the upper bound.</summary>
        IBoundedValue<double> Maximum { get; }
    }
}
