// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// A whole value within bounds.
    /// </summary>
    internal sealed class IntegerValue : BoundedValue<int>, IValue<int>
    {
        /// <summary>
        /// Creates the value.
        /// </summary>
        internal IntegerValue(int value, int minimum, int maximum)
            : base(new FullBoundary<int>(minimum, maximum), new FixedResolution<int>(1), new LocalValueAccessor<int>(value), null, UnitType.None, null)
        {
        }
    }
}
