using BaseUtil.Net.Data;
using Minoza.BusinessCore;

namespace Minoza.Model.Inspection
{
    /// <summary>
    /// Adds the read-only scan and index axes and the business data area to IPatch.
    /// </summary>
    public interface IInternalPatch : IPatch
    {
        /// <summary>
        /// The scan axis model
        /// </summary>
        IReadOnlyAxis ScanAxis { get; }

        /// <summary>
        /// The index axis model
        /// </summary>
        IReadOnlyAxis IndexAxis { get; }

        /// <summary>
        /// Data area used to notify that an area of the data has been acquired
        /// </summary>
        IDataArea BusinessDataArea { get; }
    }
}
