using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// The curves of a two-dimensional scan for one data cycle.
    /// </summary>
    public interface ITwoDimensionalCycle
    {
        /// <summary>
        /// Gets the curves by identifier.
        /// </summary>
        IReadOnlyDictionary<int, ITwoDimensionalDataSet> DataSets { get; }
    }
}
