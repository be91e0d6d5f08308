// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Data;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The data area: the patch (scan by index) where acquired cycles are kept.
    /// </summary>
    public interface IDataArea
    {
        /// <summary>Gets the scan axis of the patch.</summary>
        IReadOnlyDiscreteAxis ScanAxis { get; }

        /// <summary>Gets the index axis of the patch.</summary>
        IReadOnlyDiscreteAxis IndexAxis { get; }

        /// <summary>Gets the scan start.</summary>
        IBoundedValue<double> ScanStart { get; }

        /// <summary>Gets the scan end.</summary>
        IBoundedValue<double> ScanEnd { get; }

        /// <summary>Gets the scan resolution.</summary>
        IBoundedValue<double> ScanResolution { get; }

        /// <summary>Gets the index start.</summary>
        IBoundedValue<double> IndexStart { get; }

        /// <summary>Gets the index end.</summary>
        IBoundedValue<double> IndexEnd { get; }

        /// <summary>Gets the index resolution.</summary>
        IBoundedValue<double> IndexResolution { get; }

        /// <summary>Gets the size of an index cell.</summary>
        IBoundedValue<double> IndexCellResolution { get; }
    }
}
