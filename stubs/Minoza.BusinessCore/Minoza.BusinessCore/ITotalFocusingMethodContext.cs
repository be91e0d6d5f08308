// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// A context (column) of a total focusing method group.
    /// </summary>
    public interface ITotalFocusingMethodContext
    {
        /// <summary>Gets the context identifier.</summary>
        uint ID { get; }

        /// <summary>Gets the scan offset of the column.</summary>
        IBoundedValue<double> ScanOffset { get; }

        /// <summary>Gets the index offset of the column.</summary>
        IBoundedValue<double> IndexOffset { get; }

        /// <summary>Gets the depth interval of the column.</summary>
        IBoundedInterval DepthOffsetInterval { get; }

        /// <summary>Gets the gain offset of the column.</summary>
        IBoundedValue<double> GainOffset { get; }
    }
}
